/*
 * These xUnit tests check ExcelUtil against workbooks built with NPOI in a temporary folder, which
 * Dispose deletes. The constructor points standard error at a buffer, so the tests can assert on
 * what ExcelUtil logs. It also blanks the recent-file keys, because the EditorPrefs stub is static
 * and would carry entries from one test into the next. Play stages the event and the typed input
 * that the GUI methods read from the stubs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ExcelReader.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UnityEditor;
using UnityEngine;
using Xunit;

public class ExcelUtilTests : IDisposable {
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own folder.
	/// </summary>
	private string dir = Directory.CreateTempSubdirectory("ExcelReaderTests").FullName;
	private StringWriter log = new StringWriter();

	public ExcelUtilTests() {
		Console.SetError(log);
		// Eleven keys are cleared: indexes 0 to 9, which hold the ten kept entries, and index 10
		// as well.
		for (int i = 0; i <= 10; i++) EditorPrefs.SetString("ExcelReader.recently_" + i, "");
	}

	public void Dispose() {
		Directory.Delete(dir, true);
	}

	private string Save(IWorkbook workbook, string name) {
		string path = Path.Combine(dir, name);
		using (FileStream file = File.Create(path)) workbook.Write(file);
		return path;
	}

	// Sheet "S": title row 1 (id, name, id again, flag, calc), data from row 2 with a missing row
	// and a row of empty text; the last row holds an error and a formula whose result is an error.
	// Sheet "T": title "a" on row 2, data "x" and "y" on rows 3 and 4.
	private string SaveSample(string name) {
		// Only a lowercase ".xls" gets the binary format; "book.XLS" is written as an xlsx
		// workbook, but its name still has the wrong extension case.
		IWorkbook workbook = name.EndsWith(".xls") ? new HSSFWorkbook() : new XSSFWorkbook();
		ISheet sheet = workbook.CreateSheet("S");
		ISheet other = workbook.CreateSheet("T");
		string[] column = { "a", "x", "y" };
		// Rows 1 to 3 are zero-based, so on the sheet, "a" is on row 2 and "y" is on row 4.
		for (int i = 0; i < column.Length; i++) other.CreateRow(i + 1).CreateCell(0).SetCellValue(column[i]);
		string[] titles = { "id", "name", "id", "flag", "calc" };
		IRow row = sheet.CreateRow(0);
		for (int i = 0; i < titles.Length; i++) row.CreateCell(i).SetCellValue(titles[i]);
		row = sheet.CreateRow(1);
		row.CreateCell(0).SetCellValue(1.5);
		row.CreateCell(1).SetCellValue("apple");
		row.CreateCell(2).SetCellValue(99);
		row.CreateCell(3).SetCellValue(true);
		ICell formula = row.CreateCell(4);
		formula.SetCellFormula("A2*2");
		// The cached result is 3, which matches A2*2 = 1.5 * 2.
		formula.SetCellValue(3);
		// Row index 2 is never created, and row index 3 holds only an empty string; the Read test
		// expects both rows to be left out.
		sheet.CreateRow(3).CreateCell(1).SetCellValue("");
		row = sheet.CreateRow(4);
		row.CreateCell(0).SetCellValue(7);
		// An error cell and a formula with a cached error are expected to read as "#N/A" and
		// "#DIV/0!".
		row.CreateCell(3).SetCellErrorValue(FormulaError.NA.Code);
		formula = row.CreateCell(4);
		formula.SetCellFormula("1/0");
		formula.SetCellErrorValue(FormulaError.DIV0.Code);
		return Save(workbook, name);
	}

	// The editor's event loop: the current event, and what the user types.
	private static void Play(EventType type, string input = "", float y = 10f) {
		// x = 10 with the default y = 10 lands inside the drop box; y = 60 lands outside it.
		Event.current = new Event { type = type, mousePosition = new Vector2(10f, y) };
		Console.SetIn(new StringReader(input));
	}

	public class Row {
		public double id;
		public string name;
		public bool flag;
		public int calc;
	}

	[Theory]
	[InlineData("book.xls")]
	[InlineData("book.xlsx")]
	[InlineData("book.xlsm")]
	public void GetSheetNameListListsTheSheets(string name) {
		Assert.Equal(new[] { "S", "T" }, new ExcelUtil().GetSheetNameList(SaveSample(name)));
	}

	[Fact]
	public void GetSheetNameListLogsMissingFileAndOtherExtension() {
		ExcelUtil util = new ExcelUtil();
		Assert.Empty(util.GetSheetNameList(""));
		Assert.Empty(util.GetSheetNameList(Path.Combine(dir, "none.xlsx")));
		Assert.Contains("Not exist file.", log.ToString());
		// The extension check is case-sensitive, so ".XLS" is rejected even though the file is
		// valid.
		Assert.Empty(util.GetSheetNameList(SaveSample("book.XLS")));
		Assert.Contains("not support extention", log.ToString());
		// A failed lookup adds nothing to the recent list.
		Assert.Equal("", EditorPrefs.GetString("ExcelReader.recently_0"));
	}

	[Theory]
	[InlineData("book.xls")]
	[InlineData("book.xlsx")]
	public void ReadGivesTitlesAndRowsAsText(string name) {
		string path = SaveSample(name);
		ExcelSheetInfo info = ExcelUtil.Instance.Read(path, "S");
		Assert.Equal("S", info.sheetName);
		// The second "id", in column 2, is dropped: the first column with a title keeps it, and
		// the duplicate is logged, so 99 never appears.
		Assert.Equal(new Dictionary<string, int> { { "id", 0 }, { "name", 1 }, { "flag", 3 }, { "calc", 4 } }, info.titleList);
		Assert.Contains("Same Title Name Error !!! title=id", log.ToString());
		Assert.Equal(2, info.data.Count);
		// The expected text uses the current culture's decimal separator, and the whole number 7
		// on the next row has no fraction part.
		Assert.Equal(new Dictionary<string, string> { { "id", 1.5.ToString() }, { "name", "apple" }, { "flag", "True" }, { "calc", "3" } }, info.data[0]);
		Assert.Equal(new Dictionary<string, string> { { "id", "7" }, { "name", "" }, { "flag", "#N/A" }, { "calc", "#DIV/0!" } }, info.data[1]);

		Row first = info.ToList<Row>()[0];
		Assert.Equal((1.5, "apple", true, 3), (first.id, first.name, first.flag, first.calc));

		// A missing sheet gives an empty sheetName and a log message, not an exception.
		Assert.Equal("", ExcelUtil.Instance.Read(path, "Missing").sheetName);
		Assert.Contains("Not exist sheet. Missing", log.ToString());
	}

	[Fact]
	public void ReadTakesTheRowNumbersGiven() {
		// With title row 2 and data start row 4, both one-based, "a" becomes the title and "x" on
		// row 3 is skipped, leaving only "y".
		ExcelSheetInfo info = new ExcelUtil().Read(SaveSample("book.xlsx"), "T", 2, 4);
		Assert.Equal((2, 4), (info.titleRowNo, info.dataStartRowNo));
		Assert.Equal(0, Assert.Single(info.titleList).Value);
		Assert.Equal("y", Assert.Single(info.data)["a"]);
	}

	public class AllTypes {
		public int i; public byte b; public sbyte sb; public uint ui; public short s; public ushort us;
		public long l; public ulong ul; public char c; public string str; public float f; public double d;
		public decimal m; public bool flag; public DateTime when;
	}

	[Fact]
	public void ToListParsesEachFieldTypeAndSkipsRowsWithNothingSet() {
		var data = new List<Dictionary<string, string>> {
			new Dictionary<string, string> { { "i", "-1" }, { "b", "2" }, { "sb", "-3" }, { "ui", "4" }, { "s", "-5" }, { "us", "6" }, { "l", "-7" },
				{ "ul", "8" }, { "c", "z" }, { "str", "text" }, { "f", "9" }, { "d", "10" }, { "m", "11" }, { "flag", "True" } },
			new Dictionary<string, string> { { "i", "x" }, { "when", "2020" } },
			new Dictionary<string, string> { { "i", "" }, { "b", "300" }, { "s", "12" } },
		};
		List<AllTypes> list = ExcelUtil.ToList<AllTypes>(data);

		// Row 2 sets nothing: "x" fails as an int and DateTime is an unknown type, so the row is
		// dropped. Row 3 is kept because "12" sets s, even though "" leaves i at 0 and 300
		// overflows a byte.
		Assert.Equal(2, list.Count);
		AllTypes a = list[0];
		Assert.Equal((-1, (byte)2, (sbyte)-3, 4u, (short)-5, (ushort)6, -7L, 8ul, 'z', "text", 9f, 10d, 11m, true),
			(a.i, a.b, a.sb, a.ui, a.s, a.us, a.l, a.ul, a.c, a.str, a.f, a.d, a.m, a.flag));
		Assert.Equal((0, (byte)0, (short)12), (list[1].i, list[1].b, list[1].s));
		Assert.Contains("name=i tmpVal=x type=System.Int32", log.ToString());
		Assert.Contains("name=b tmpVal=300 type=System.Byte", log.ToString());
		Assert.Contains("Unkown field type:System.DateTime", log.ToString());
	}

	[Fact]
	public void RecentListKeepsTenNewestFirstWithoutDuplicates() {
		ExcelUtil util = new ExcelUtil();
		string sample = SaveSample("book.xlsx");
		var paths = new List<string>();
		// Eleven opens push paths[0] out of the ten slots; reading paths[3] again moves it to the
		// front instead of adding a duplicate.
		for (int i = 0; i < 11; i++) {
			paths.Add(Path.Combine(dir, i + ".xlsx"));
			File.Copy(sample, paths[i]);
			util.GetSheetNameList(paths[i]);
		}
		util.Read(paths[3], "S");

		var expected = new List<string> { paths[3], paths[10], paths[9], paths[8], paths[7], paths[6], paths[5], paths[4], paths[2], paths[1] };
		for (int i = 0; i < 10; i++) Assert.Equal(expected[i], EditorPrefs.GetString("ExcelReader.recently_" + i));

		// A new editor window loads the list into the popup, shown with backslashes.
		StringWriter screen = new StringWriter();
		Console.SetOut(screen);
		// A fresh ExcelUtil loads the list from EditorPrefs; entry 1 is paths[10], and only
		// entries 0 to 9 are printed.
		Play(EventType.MouseDown, "1\n");
		Assert.Equal(paths[10], new ExcelUtil().GuiFilePath());
		Assert.Contains("1: " + paths[10].Replace("/", "\\"), screen.ToString());
		Assert.DoesNotContain("10: ", screen.ToString());
	}

	[Fact]
	public void GuiFilePathTakesTypedTextAndKeepsPathWithoutChoice() {
		ExcelUtil util = new ExcelUtil();
		// A key-down event with a new line of text makes the text field report a change, and that
		// text becomes the path.
		Play(EventType.KeyDown, "/data/typed.xlsx\n");
		Assert.Equal("/data/typed.xlsx", util.GuiFilePath());
		// The empty input is not a valid number, so the popup returns the same index and the typed
		// path stays.
		Play(EventType.MouseDown);
		Assert.Equal("/data/typed.xlsx", util.GuiFilePath());
	}

	[Fact]
	public void GuiDragDropAreaTakesFirstDroppedPathOrTheFileChosenOnClick() {
		ExcelUtil util = new ExcelUtil();
		// Only the first dropped path is taken, and its "Assets" prefix is replaced by
		// Application.dataPath.
		DragAndDrop.paths = new[] { "Assets/data/a.xlsx", "b.xlsx" };
		Play(EventType.DragPerform);
		util.GuiDragDropArea();
		Assert.Equal(Application.dataPath + "/data/a.xlsx", util.GuiFilePath());

		DragAndDrop.paths = new[] { "b.xlsx" };
		// The drop at y = 60 falls outside the box, so the path from before is kept.
		Play(EventType.DragPerform, "", 60f);
		util.GuiDragDropArea();
		Assert.Equal(Application.dataPath + "/data/a.xlsx", util.GuiFilePath());
		Play(EventType.DragPerform);
		util.GuiDragDropArea();
		// A path outside Assets is resolved against the working directory.
		Assert.Equal(Path.GetFullPath("b.xlsx"), util.GuiFilePath());

		StringWriter screen = new StringWriter();
		Console.SetOut(screen);
		// A mouse-up on the box opens the file panel at the working directory, filtered to xls
		// files; the typed line becomes the path.
		Play(EventType.MouseUp, "/data/c.xls\n");
		util.GuiDragDropArea();
		Assert.Contains("[" + Directory.GetCurrentDirectory() + "] (*.xls)", screen.ToString());
		Assert.Equal("/data/c.xls", util.GuiFilePath());
	}
}
