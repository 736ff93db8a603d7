/*
 * Reads an Excel workbook with NPOI inside the Unity editor and turns one sheet into an
 * ExcelSheetInfo of text rows keyed by title, which ToList can then map onto objects of a class by
 * field name. Files ending in .xls load through HSSF and .xlsx or .xlsm through XSSF. Editor GUI
 * helpers let the user pick the file by text field, file panel, drag and drop, or a popup of
 * recent paths. Recent paths live in EditorPrefs under numbered keys; a successful
 * GetSheetNameList or Read moves the file to slot 0, and Init rebuilds the cached popup list from
 * the stored slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using System;
using System.IO;
using System.Reflection;

using System.Text;

using NPOI;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;

using NPOI.HSSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

namespace ExcelReader.Util
{
	public class ExcelUtil {
		//recently_
		private const string recently_key = "ExcelReader.recently_";
		/// <summary>
		/// Number of EditorPrefs slots that Init reads back into the recent-file popup.
		/// </summary>
		private const int recently_max = 10;

		//実態
		protected static ExcelUtil mInstance;

		//ドラッグ&ドロップを受け付けるところ
		private string[] filePaths = new string[0];

		public ExcelUtil() {
			Init();
		}

		//instanceを取得するために使う
		public static ExcelUtil Instance {
			// Creates one shared instance on first access; its constructor runs Init, so the
			// recent list is loaded then.
			get {
				if (mInstance == null) {
					mInstance = new ExcelUtil();

					if (mInstance == null) Debug.LogError("An instance of " + typeof(ExcelUtil) + " is needed in the scene, but there is none.");
					
				}
				
				return mInstance;
			}
		}

		/// <summary>
		/// Selected popup entry, kept across GUI passes.
		/// </summary>
		private int selectIndex = 0;
		
		//ファイルを指定する
		private string guiFile_  =  "";

		/// <summary>
		/// Popup labels built by Init; GuiFilePath turns their backslashes back into slashes when
		/// one is picked.
		/// </summary>
		private string[] recently_paths = new string[0];

		//初期化
		public void Init() {
			recently_paths.Initialize();

			//recently_文字列作成
			List<string> _paths = new List<string>();

			// Every slot is read and empty ones are skipped, so a gap in the stored slots does not
			// end the list.
			int index = 0;
			while (index < recently_max) {
				string _path = "";
				_path = getRecentlyPath( index );

				if(!string.IsNullOrEmpty(_path)) _paths.Add(_path);

				index++;
			}

			recently_paths = new string[_paths.Count];
			int num = 0;
			foreach (string _path in _paths) {
				// In an editor popup a slash splits an entry into submenus, so slashes are shown
				// as backslashes to keep each path a single entry.
				recently_paths[num] = _path.Replace("/","\\");
				num ++;
			}
		}
		
		//ドラッグ＆ドロップ処理
		public void GuiDragDropArea() {
			// current event
			Event evt = Event.current;
			bool isChange = false;
			
			// create a drop box 50 high
			Rect dropArea = GUILayoutUtility.GetRect(0f, 50f, GUILayout.ExpandWidth(true));
			
			// Clicking opens a file panel in the current file's folder; a cancelled panel returns
			// an empty string, which leaves guiFile_ unchanged.
			if( GUI.Button( dropArea , "Drag & Drop\nOR\nClick !!", GUI.skin.box)) {
				
				string filePath = "";
				string targetPath = "";
				if( !string.IsNullOrEmpty( guiFile_ ) ) targetPath = Path.GetDirectoryName(guiFile_);
				filePath = UnityEditor.EditorUtility.OpenFilePanel("Select ExcelReaderExample File", targetPath, "xls");
				if( !string.IsNullOrEmpty( filePath ) ) guiFile_ = filePath;
			}
			
			// DragUpdated only shows the copy cursor over the box; DragPerform also accepts the
			// drop and stores the paths. Both consume the event so no other control handles it.
			switch (evt.type) {
				case EventType.DragUpdated:
				case EventType.DragPerform:
					// is mouse within the drop area? 
					if (!dropArea.Contains(evt.mousePosition)) {
						break;
					}

					// mouse is in area, set mode to Copy 
					UnityEditor.DragAndDrop.visualMode = UnityEditor.DragAndDropVisualMode.Copy;
					
					if (evt.type == EventType.DragPerform) {
						UnityEditor.DragAndDrop.AcceptDrag();
						
						filePaths = UnityEditor.DragAndDrop.paths;

						UnityEditor.DragAndDrop.activeControlID = 0;	
						isChange = true;	
					}
					
					Event.current.Use();
					break;
			}

			// Only a completed drop changes the file, and of several dropped paths just the first
			// is used.
			if (!isChange) return;

			foreach (string path in filePaths) {
				// 1つだけ参照させる
				guiFile_ = ToFullPath(path);
				break;
			}
		}

		//recently_pathsへ追加する方法がないようだ
		private void RefreshRecently(string path) {
			// Keeps the stored paths other than the given one, then writes the given path to slot
			// 0 and the rest after it in order. Example: slots [a, b, c] with path b become [b, a,
			// c]. Init then reloads the popup cache.
			List<string> _paths = new List<string>();

			int index = 0;
			while (index < recently_max) {
				string _path = "";
				_path = getRecentlyPath( index );

				if(_path == path) _path = "";

				if(!string.IsNullOrEmpty(_path)) _paths.Add(_path);

				index++;
			}

			int num = 0;
			setRecentlyPath( num, path );
			num ++;
			foreach (string _path in _paths) {
				setRecentlyPath( num, _path );
				num ++;
			}

			Init();
		}

		//最近使ったファイルのパスを取得 ( recently_ + 番号 )
		private string getRecentlyPath(int index) {
			// EditorPrefs.GetString returns an empty string for a key never set, which callers
			// treat as an empty slot.
			return EditorPrefs.GetString(recently_key + index);
		}
		//最近使ったファイルのパスを保存
		private void setRecentlyPath(int index, string val) {
			EditorPrefs.SetString(recently_key + index, val);
		}

		// ファイルを選択するGUI
		public string GuiFilePath() {
			GUILayout.BeginHorizontal();
			
			EditorGUILayout.LabelField("file", GUILayout.Width(90f));
			guiFile_ = EditorGUILayout.TextField( guiFile_ );
			
			GUILayout.EndHorizontal();

			// 最近使ったファイル
			GUILayout.BeginHorizontal();
			
			EditorGUILayout.LabelField("recently file", GUILayout.Width(90f));
			
			EditorGUI.BeginChangeCheck();
			// EndChangeCheck is true only when the user picks an entry; ExitGUI then ends the
			// current GUI pass by throwing an exception that Unity catches.
			selectIndex = EditorGUILayout.Popup(selectIndex, recently_paths );
			if (EditorGUI.EndChangeCheck() ){
				guiFile_ = recently_paths[selectIndex];
				guiFile_ = guiFile_.Replace( "\\", "/" );
				GUIUtility.ExitGUI();
				
				return guiFile_;
			}

			GUILayout.EndHorizontal();

			return guiFile_;
		}

		//path in assets
		private bool IsInAssets( string path ) {
			// True only for a path starting with the project-relative prefix "Assets/".
			if (path.IndexOf("Assets/") == 0 ) {
				return true;
			}

			return false; 
		}

		//パスをフルパスへ変換
		private string ToFullPath(string path) {
			//相対パス
			if (IsInAssets( path ))  {
				// 多分フルパスに変換...
				path = path.Substring("Assets/".Length);
				// Example: Assets/Data/a.xls becomes Application.dataPath + "/Data/a.xls", since
				// dataPath already ends in the Assets folder.
				path = Application.dataPath + "/" + path;
			} else {
				// フォルダ名と絶対パスが一致してしまった場合は、
				// フルパスを格納してあげる
				if(Path.GetFileName(path) == path ) {
					// A bare name with no folder part is resolved against the project root, the
					// parent of Assets; any other path is returned as given.
					path = Application.dataPath + "/../" + path;
					path = Path.GetFullPath( path );
				}
			}
			return path;
		}

		//Excelのシート名リスト取得
		public List<string> GetSheetNameList(string filePath) {
			List<string> ret = new List<string>();
			// An empty path or unreadable file gives an empty list, and only an opened workbook is
			// recorded as recent.
			if (string.IsNullOrEmpty(filePath)) return ret;
			
			//Excel取得
			IWorkbook workbook = GetWorkbook(filePath);
            if (workbook == null) return ret;

            int sheetCount = workbook.NumberOfSheets;
            for (int i = 0; i < sheetCount; ++i) {
				ret.Add( workbook.GetSheetName(i) );
            }

			RefreshRecently(filePath);

			return ret;
		}

		//Excelを読み込む
		public ExcelSheetInfo Read(string filePath, string sheetName, int ttlRowNo=1, int dStRowNo=2) {
			// On an empty path, missing file or missing sheet the info keeps its defaults with no
			// rows, and the file is not recorded as recent.
			ExcelSheetInfo exi = new ExcelSheetInfo();
			if (string.IsNullOrEmpty(filePath)) return exi;
			
			//Excel取得
			IWorkbook workbook = GetWorkbook(filePath);
            if (workbook == null) return exi;

            //item取得
			ISheet sheet = workbook.GetSheet(sheetName);
			if (sheet == null) {
				Debug.LogError("Not exist sheet. " + sheetName);
				return exi;
			}
			
			//行
			exi.titleRowNo = ttlRowNo;
			//データの開始行
			exi.dataStartRowNo = dStRowNo;

			// Titles come first because Row2Dictionary reads only the columns listed in titleList.
			exi.titleList = GetTitleList( sheet, exi.titleRowNo );
			exi.data = Row2Dictionary( sheet, exi.titleList, exi.dataStartRowNo );
			exi.sheetName = sheet.SheetName;

			RefreshRecently(filePath);

			return exi;
		}

		//NPOIでワークブックを取得
		private IWorkbook GetWorkbook(string filePath){
           //ファイル存在チェック
           if(!System.IO.File.Exists(filePath)) {
           		Debug.LogError("Not exist file. " + filePath);
				return null;
			}
           
           //開く
           using FileStream file = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
           //ExcelワークブックにExcelファイルを設定
           IWorkbook workbook = null;

           // The format is chosen by a case-sensitive extension match; the stream is disposed when
           // the method returns, after NPOI has loaded the workbook. An unknown extension logs an
           // error and yields null.
           if(filePath.EndsWith(".xls")) {				// Excel 97-2003
				workbook = new HSSFWorkbook(file);
			}else if(filePath.EndsWith(".xlsx") || filePath.EndsWith(".xlsm")) {			// Excel 2007
				// Only the XSSF load is caught; a failure logs and returns null.
				try {
					workbook = new XSSFWorkbook(file);
				} catch(Exception) {
               		Debug.LogError("not support extention . " + filePath);
					return null;
				}
            }else{
            	Debug.LogError("not support extention .");
            }
            
            return workbook;
		}

		//Excelの行を、Dictionaryへ変換
		List<Dictionary<string,string>> Row2Dictionary(ISheet target, Dictionary<string,int> ttlList, int dStRowNo){
			IRow itemRow = null;
			int colNo = 0;

			Dictionary<string,string> _dic = new Dictionary<string,string>();
			List<Dictionary<string,string>> _ret = new List<Dictionary<string,string>>();

			// Example: dStRowNo 2 starts at index 1; LastRowNum is the last zero-based index, so
			// the last row is included.
			for(int rowIndex=( dStRowNo - 1 );rowIndex<=target.LastRowNum;rowIndex++){
				itemRow = target.GetRow(rowIndex);
				//空の行は飛ばす
				if( itemRow == null ) continue;
				
				// A row is kept only if some cell under a title has non-empty text; each kept row
				// has a key for every title.
				bool bRet = false;
				_dic = new Dictionary<string,string>();
				foreach(string _ttl in ttlList.Keys) {
					colNo = ttlList[_ttl];
					if( itemRow.GetCell( colNo ) != null ) {
						var _val = GetCellString( itemRow.GetCell( colNo ).CellType, itemRow.GetCell( colNo ) );
						//データが1つでもあれば処理は終わらない
						if(!string.IsNullOrEmpty(_val)) bRet = true;
						_dic.Add( _ttl, _val );
					} else {
						//真っ白なデータはnullだ
						_dic.Add(_ttl, "");
					}
				}
				//データが無ければ追加しない
				if( bRet ) {
					_ret.Add (_dic);
				}
			}
			return _ret;
		}

		//Excelのセルを文字列へ変換
		private string GetCellString( CellType type, ICell itemCell ) {
			String itemStr = "";

			//数値
			if(type == CellType.Numeric){
				// Current-culture double formatting, so 3.0 becomes "3" and a date cell yields its
				// serial number.
				itemStr = itemCell.NumericCellValue.ToString();
			//boolean
			}else if(type == CellType.Boolean){
				itemStr = itemCell.BooleanCellValue.ToString();
			//formula
			}else if(type == CellType.Formula){
				// Uses the cached result type, so the value last computed in Excel is read and
				// nothing is evaluated here.
				itemStr = GetCellString(itemCell.CachedFormulaResultType, itemCell);
			//error
			}else if(type == CellType.Error){
				itemStr = FormulaError.ForInt(itemCell.ErrorCellValue).String;

			//それ以外は文字列
			}else{
				// Blank and string cells both land here; NPOI gives an empty string for a blank
				// cell.
				itemStr = itemCell.StringCellValue;
			}

			return itemStr;
		}

		//Sheet title取得 colNo
		Dictionary<string,int> GetTitleList(ISheet sheet, int titleRowNo) {
			// A missing title row gives no titles and so no data.
			IRow row = sheet.GetRow(titleRowNo-1);
			//項目名のリスト
			Dictionary<string,int> ttlList = new Dictionary<string, int>();
			if (row == null) return ttlList;

			// LastCellNum is one past the last cell index, so every cell is visited.
			for(int i=0;i<row.LastCellNum;i++){
				if(row.GetCell(i) != null){
					// A title cell is turned into text like a data cell, so a number such as a year
					// is a title too.
					string tmpStr = GetCellString(row.GetCell(i).CellType, row.GetCell(i));
					//文字だけを取得する
					if(string.IsNullOrEmpty(tmpStr)) continue;

					//タイトル名が重複しているかチェック
					int tmpInt = 0;
					// The first column with a title keeps it; later duplicates are skipped with a
					// warning.
					if(ttlList.TryGetValue(tmpStr,out tmpInt)){
						Debug.LogWarning("Same Title Name Error !!! title=" + tmpStr + "   colIndex=" + i);
						continue;
					}

					//重複していなかったら、リストへ
					ttlList.Add(tmpStr, i);
				}
			}

			return ttlList;
		}

		//Excelの行を、C#のクラスへマッピングさせる
		public static List<T> ToList<T>(List<Dictionary<string,string>> data) where T : new() {
			// Public fields are matched to titles by exact, case-sensitive name; properties are
			// never set.
			FieldInfo[] fieldList = typeof(T).GetFields();
			string getStr = "";

			T records = new T();
			List<T> ret = new List<T>();

			foreach(Dictionary<string,string> dic in data) {
				records = new T();

				//Classのfieldを処理していく
				bool bRet = false;
				foreach(FieldInfo field in fieldList) {
					//項目名に対して、データの対応表にあるか？
					if( !dic.TryGetValue(field.Name, out getStr) ) continue;
					//からっぽはnullじゃないとダメ
					if( string.IsNullOrEmpty(getStr) ) continue;

					//型取得
					Type type = records.GetType();
					//フィールド名を指定してFieldInfoを取得する
					FieldInfo fieldInfo = type.GetField(field.Name);
					// Text is parsed with the field type's Parse; "3" fills an int, while "3.5"
					// throws, is logged, and leaves that field at its default.
					try{
						//数値型か
						if (field.FieldType == typeof(int)) {
							fieldInfo.SetValue(records, int.Parse(getStr));
						} else if (field.FieldType == typeof(byte)) {
							fieldInfo.SetValue(records, byte.Parse(getStr));
						} else if (field.FieldType == typeof(sbyte)) {
							fieldInfo.SetValue(records, sbyte.Parse(getStr));
						} else if (field.FieldType == typeof(uint)) {
							fieldInfo.SetValue(records, uint.Parse(getStr));
						} else if (field.FieldType == typeof(short)) {
							fieldInfo.SetValue(records, short.Parse(getStr));
						} else if (field.FieldType == typeof(ushort)) {
							fieldInfo.SetValue(records, ushort.Parse(getStr));
						} else if (field.FieldType == typeof(long)) {
							fieldInfo.SetValue(records, long.Parse(getStr));
						} else if (field.FieldType == typeof(ulong)) {
							fieldInfo.SetValue(records, ulong.Parse(getStr));
						} else if (field.FieldType == typeof(char)) {
							fieldInfo.SetValue(records, char.Parse(getStr));
						} else if (field.FieldType == typeof(string)) {
						    fieldInfo.SetValue(records, getStr);
						} else if (field.FieldType == typeof(float)) {
							fieldInfo.SetValue(records, float.Parse(getStr));
						} else if (field.FieldType == typeof(double)) {
							fieldInfo.SetValue(records, double.Parse(getStr));
						} else if (field.FieldType == typeof(decimal)) {
							fieldInfo.SetValue(records, decimal.Parse(getStr));
						} else if (field.FieldType == typeof(bool)) {
							fieldInfo.SetValue(records, bool.Parse(getStr));
						} else {
							// Unlisted field types are logged and do not count as set.
							Debug.LogError("Unkown field type:" + field.FieldType);
							continue;
						}

						// A record is kept only if at least one field was set, so rows matching no
						// field or failing every parse are dropped.
						bRet = true;
					} catch( Exception _e ) {
						Debug.LogError("name=" + field.Name + " tmpVal=" + getStr + " type=" + field.FieldType );
						Debug.LogError(_e);
					}
				}

				//次へ
				if(bRet) ret.Add(records);
			}
			return ret;
		}
	}
}
