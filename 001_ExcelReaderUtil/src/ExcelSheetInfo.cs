/*
 * Holds one sheet's read result: 1-based title and data-start row numbers, each kept row as a
 * title-to-text map, and each title's column index; ToList maps the rows onto objects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


using NPOI;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;

using NPOI.HSSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

namespace ExcelReader.Util
{
	public class ExcelSheetInfo {
		/// <summary>
		/// Excel-style 1-based numbers; the reader subtracts one to get NPOI's zero-based row
		/// index.
		/// </summary>
		public int titleRowNo = 1;

		public int dataStartRowNo = 2;

		//シート名
		public String sheetName = "";

		//データ(Excelの行が羅列される)
		// Dictionary: key=項目名 value=値
		// List      : 行
		public List<Dictionary<string,string>> data = new List<Dictionary<string,string>>();

		//項目名の場所
		//col
		public Dictionary<string,int> titleList = new Dictionary<string,int>();

		//dataをList<classデータ>に変換する
		public List<T> ToList<T>() where T : new() {
			return ExcelUtil.ToList<T>(data);
		}
	}
}
