/*
 * For each path given on the command line, a drag-and-drop event is staged so that ExcelUtil takes
 * that path as its current file. The program then lists the workbook's sheets, reads the first
 * sheet and prints its titles, its rows as text and the rows mapped onto Item. After the loop, a
 * mouse-down event makes GuiFilePath offer the recent-file popup, which reads its answer from
 * standard input. Last, it prints both native memory reports and sets the Kinect switch, then
 * reads it back.
 */
using System;
using System.Collections.Generic;
using ExcelReader.Util;
using UnityEditor;
using UnityEngine;

// Plays the Unity editor's part: drops each workbook on ExcelUtil's box, reads it, then clicks
// the "recently file" popup, and shows the memory figures of the two native plugins.
public class Item {
	public int id;
	public string name;
	public double price;
}

public static class Program {
	public static void Main(string[] args) {
		ExcelUtil util = ExcelUtil.Instance;
		foreach (string arg in args) {
			// Event.current must be replaced before each GuiDragDropArea call; the tests show a
			// drop at y = 60 is ignored while (10, 10) is taken.
			Event.current = new Event { type = EventType.DragPerform, mousePosition = new Vector2(10f, 10f) };
			DragAndDrop.paths = new[] { arg };
			util.GuiDragDropArea();
			// A dropped path that does not start with "Assets/" comes back as a full path, as the
			// drag-and-drop test shows.
			string path = util.GuiFilePath();
			Console.WriteLine("== " + path);

			List<string> sheets = util.GetSheetNameList(path);
			// A missing file or an unsupported extension gives an empty list and a message on
			// standard error, so that argument is skipped.
			if (sheets.Count == 0) continue;
			Console.WriteLine("sheets: " + string.Join(", ", sheets));

			ExcelSheetInfo info = util.Read(path, sheets[0]);
			Console.WriteLine(info.sheetName + " titles: " + string.Join(", ", info.titleList.Keys));
			foreach (Dictionary<string, string> row in info.data) {
				Console.WriteLine("  row: " + string.Join(", ", row));
			}
			// Columns are matched to Item fields by title; a value that fails to parse is logged
			// and leaves the field at its default.
			foreach (Item item in info.ToList<Item>()) {
				Console.WriteLine("  Item id=" + item.id + " name=" + item.name + " price=" + item.price);
			}
		}

		Console.WriteLine("== recently file (type a number, or nothing to keep the file):");
		// With no drag in progress, this mouse-down makes the popup list the recent files; an
		// empty or invalid number keeps the current path.
		Event.current = new Event { type = EventType.MouseDown };
		Console.WriteLine("file: " + util.GuiFilePath());

		Console.WriteLine("== MemoryInfo.Usage: load " + MemoryInfo.Usage.MemoryLoad + "%, physical " + MemoryInfo.Usage.AvailablePhysicalMemory + "/" + MemoryInfo.Usage.TotalPhysicalMemory
			+ ", page file " + MemoryInfo.Usage.AvailablePageFile + "/" + MemoryInfo.Usage.TotalPageFile + ", virtual " + MemoryInfo.Usage.AvailableVirtualMemory + "/" + MemoryInfo.Usage.TotalVirtualMemory);
		Console.WriteLine("== GPU.GPUReservation: load " + GPU.GPUReservation.GetMemoryUsage() + "%, physical " + GPU.GPUReservation.GetAvailPhys() + "/" + GPU.GPUReservation.GetTotalPhys()
			+ ", page file " + GPU.GPUReservation.GetAvailPageFile() + "/" + GPU.GPUReservation.GetTotalPageFile() + ", virtual " + GPU.GPUReservation.GetAvailVirtual() + "/" + GPU.GPUReservation.GetTotalVirtual());
		GPU.GPUReservation.SetDisableKinectGpuReservation(true);
		Console.WriteLine("Kinect GPU reservation disabled: " + GPU.GPUReservation.GetDisableKinectGpuReservation());
	}
}
