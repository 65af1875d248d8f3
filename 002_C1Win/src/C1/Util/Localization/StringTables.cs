/*
 * Fills caller-supplied Hashtables with translations of the chart component's English
 * user-interface text. Each entry's key is the exact English string and its value is the localized
 * string. InitTables takes four tables and a locale name: property descriptions, property
 * categories, general runtime strings, and a table of per-form tables keyed by form name. English
 * locales return before anything is touched, and only a locale beginning with "ja" adds entries;
 * every other locale leaves all four tables as they were. The caller owns the tables, and this
 * code only adds to them and never clears them.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace C1.Util.Localization
{
	/// <summary>
	/// Has a single static member and no fields, so it keeps no state. Everything it produces ends
	/// up in the Hashtables the caller passes in and keeps.
	/// </summary>
	internal class StringTables
	{
		/// <summary>
		/// Adds the translations for localearg to the four tables. Hashtable lookups compare string
		/// keys with String.Equals, so case, punctuation, inner double spaces and trailing spaces
		/// all have to match the looked-up text exactly. Every insert uses Hashtable.Add, which
		/// throws ArgumentException when the key is already present. A second call with the same
		/// tables for a Japanese locale therefore fails, and any entries added before the failing
		/// one stay in the tables. A null localearg throws NullReferenceException at the first
		/// StartsWith call.
		/// </summary>
		static internal void InitTables(Hashtable _htDesc, Hashtable _htCat, Hashtable _htGetStr, Hashtable _htForms, string localearg)
		{
			string locale = localearg;

			// string.StartsWith(string) uses the current culture and is case-sensitive. "en",
			// "en-US" and "en-GB" all return here, leaving every table untouched. "EN-US" does not
			// match, falls through, and also fails the "ja" test below, so it adds nothing either.
			if (locale.StartsWith("en")) return;

			// The two per-form control-text tables are built fresh on every call. They are
			// attached to _htForms only inside the Japanese branch. For any other non-English
			// locale they stay empty and are simply dropped when the method returns.
			Hashtable _htCtl = new Hashtable();
			// Each form gets its own table, so the same English text can have a different
			// translation per form without two entries colliding in one Hashtable.
			Hashtable _htDlg = new Hashtable();


			// This is a prefix test like the English one, so "ja", "ja-JP" and any other locale
			// name starting with these two letters come in. The branch fills the tables in a fixed
			// order: descriptions, categories, general strings, the two per-form tables, and
			// finally registers those form tables in _htForms.
			if(locale.StartsWith("ja"))
			{
				// This entry pairs empty text with empty text. Because it is the first Add of the
				// branch, it is the one that throws when _htDesc already holds this Japanese set.
				_htDesc.Add(@"","");
				// Description entries are keyed by the full English description, including the two
				// spaces between sentences and the presence or absence of a final period. A lookup
				// that differs by a single character is a different key and finds no translation.
				_htDesc.Add(@"Get or sets the Bar object.  The Bar object contains properties specific to Bar charts","Bar オブジェクトを取得または設定します。Bar オブジェクトには、棒グラフ固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the Bubble object.  The Bubble object contains properties specific to Bubble charts","Bubble オブジェクトを取得または設定します。Bubble オブジェクトには、バブルチャート固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the display of the series","データセットの表示方法を取得または設定します。");
				_htDesc.Add(@"Get or sets the HiLoData object.  The HiLoData object contains properties specific to Hi-Lo chart types, including Hi-Lo, Hi-Lo-Open-Close and Candle charts","HiLoData オブジェクトを取得または設定します。HiLoData オブジェクトには、HiLo チャート、HiLoOpenClose チャート、およびローソク足チャートを含む HiLo チャートの種類に固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the Pie object.  The Pie object contains properties specific to Pie charts","Pie オブジェクトを取得または設定します。Pie オブジェクトには、円グラフ固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the Polar object.  The Polar object contains properties specific to Polar charts","Polar オブジェクトを取得または設定します。Polar オブジェクトには、ポーラチャート固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the Radar object.  The Radar object contains properties specific to Radar charts","Radar オブジェクトを取得または設定します。Radar オブジェクトには、レーダーチャート固有のプロパティが含まれます。");
				_htDesc.Add(@"Get or sets the specified element of the ChartDataArray","Get or sets the specified element of the ChartDataArray 内の指定された要素を取得または設定します。");
				_htDesc.Add(@"Get or sets the text of the label.","ラベルのテキストを取得または設定します。");
				_htDesc.Add(@"Get or sets the text of this ValueLabel","ValueLabel のテキストを取得または設定します。");
				_htDesc.Add(@"Get or sets the thickness of the axis in pixels","軸の太さをピクセル単位で取得または設定します。");
				_htDesc.Add(@"Get or sets the VALUE of this ValueLabel by specifying a DateTime","日付型で指定された ValueLabel の値を取得または設定します。");
				_htDesc.Add(@"Get or sets the VALUE of this ValueLabel by specifying a numeric value","数値型で指定された ValueLabel の値を取得または設定します。");
				_htDesc.Add(@"Get or sets whether major tickmark values are calculated automatically","主目盛の値を自動的に計算するかどうか取得または設定します。");
				_htDesc.Add(@"Get or sets whether minor tickmark values are calculated automatically","副目盛の値を自動的に計算するかどうか取得または設定します。");
				_htDesc.Add(@"Get or sets whether the axis is normal or reversed (ascending or descending)","軸の表示を反転（昇順または降順）するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets automatic gridline spacing calculation.","グリッド線の間隔を自動的に計算するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets gridline spacing in data coordinate units.","グリッド線の間隔を、データの座標単位で取得または設定します。");
				_htDesc.Add(@"Gets or sets permission to allow the chart to redraw itself","グラフを再描画することを可能にするかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the annotation format string used with manual formats","手動による書式設定を使用して、軸ラベルの書式文字列を取得または設定します。");
				_htDesc.Add(@"Gets or sets the annotation format","軸ラベルの書式を取得または設定します。");
				_htDesc.Add(@"Gets or sets the apparent chart depth as a percentage of chart width.","グラフ幅の割合としてグラフの見かけ上の奥行きを取得または設定します。");
				_htDesc.Add(@"Gets or sets the apparent degree of inclination of the eye-point above the X-axis.","X 軸を起点とした視点の角度を取得または設定します。");
				_htDesc.Add(@"Gets or sets the apparent degree of rotation of the eye-point to the right of the Y-axis.","Y軸を起点とした視点の角度を取得または設定します。");
				_htDesc.Add(@"Gets or sets the attachment data for the label","ラベルの添付データを取得または設定します。");
				_htDesc.Add(@"Gets or sets the axis visibility","軸を表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the backcolor of the PlotArea.  Inherits from the ChartArea.","プロット領域の背景色を取得または設定します。ChartArea から継承します。");
				_htDesc.Add(@"Gets or sets the backcolor","背景色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the background color of the AlarmZone.  Inherits from PlotArea","AlarmZone の背景色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the border color","枠線の色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the border style","枠線のスタイルを取得または設定します。");
				_htDesc.Add(@"Gets or sets the border thickness","枠線の太さを取得または設定します。");
				// The four margin entries differ only in the side word, so each is its own key.
				// The "If < 0" text is literal key content and has to be matched as written.
				_htDesc.Add(@"Gets or sets the bottom margin of the object.  If < 0, then the margin is calculated automatically","オブジェクトの下マージンを取得または設定します。負数の場合、マージンは自動的に計算されます。");
				_htDesc.Add(@"Gets or sets the ChartArea visibility","ChartArea を表示設定するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the color of the data point symbol","データ点シンボルの色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the color of the line","線の色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the data hole value","データ欠損値を取得または設定します。");
				_htDesc.Add(@"Gets or sets the default location of the ChartArea.  Negative values will allow autopositioning.","ChartArea のデフォルトの位置を取得または設定します。負数の場合、自動的に位置を設定します。");
				_htDesc.Add(@"Gets or sets the default location of the legend.  Negative values will allow autopositioning.","凡例のデフォルトの位置を取得または設定します。負数の場合、自動的に位置を設定します。");
				_htDesc.Add(@"Gets or sets the default location of the object.  Negative values will allow autopositioning.","オブジェクトのデフォルトの位置を取得または設定します。負数の場合、自動的に位置を設定します。");
				_htDesc.Add(@"Gets or sets the default size of the ChartArea.  Negative values will allow autopositioning.","ChartArea のデフォルトのサイズを取得または設定します。負数の場合、自動的にサイズを設定します。");
				_htDesc.Add(@"Gets or sets the default size of the legend.  Negative values will allow autopositioning.","凡例のデフォルトのサイズを取得または設定します。負数の場合、自動的にサイズを設定します。");
				_htDesc.Add(@"Gets or sets the default size of the object.  Negative values will allow autopositioning.","オブジェクトのデフォルトのサイズを取得または設定します。負数の場合、自動的にサイズを設定します。");
				_htDesc.Add(@"Gets or sets the external datatype","外部のデータ形式を取得または設定します。");
				_htDesc.Add(@"Gets or sets the far extent of the AlarmZone in X axis data coordinates.","AlarmZone の X 軸のデータ座標の右方向の限度を取得または設定します。");
				_htDesc.Add(@"Gets or sets the font object","フォントオブジェクトを取得または設定します。");
				_htDesc.Add(@"Gets or sets the font object.  Inherits from the ChartArea.","フォントオブジェクトを取得または設定します。ChartArea から継承されます。");
				_htDesc.Add(@"Gets or sets the forecolor of the PlotArea.  Inherits from the ChartArea.","プロット領域の前景色を取得または設定します。ChartArea から継承されます。");
				_htDesc.Add(@"Gets or sets the forecolor","前景色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the forecolor.  Inherits from the ChartArea.","前景色を取得または設定します。 ChartArea から継承されます。");
				_htDesc.Add(@"Gets or sets the foreground color of the AlarmZone.  Inherits from PlotArea","AlarmZone の前景色を取得または設定します。");
				_htDesc.Add(@"Gets or sets the general positioning of the axis.  X may be set to North/South, Y and Y2 may be set to East/West","軸の一般的な位置を取得または設定します。X 軸は上/下に、Y および Y2 軸は、右/左に設定されます。");
				_htDesc.Add(@"Gets or sets the general positioning of the legend","凡例の一般的な位置を取得または設定します。");
				_htDesc.Add(@"Gets or sets the general positioning of the object","オブジェクトの一般的な位置を取得または設定します。");
				_htDesc.Add(@"Gets or sets the gridline visibility.","グリッド線を表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the group index of the data point to attach a label when the label specifies DataIndex attachment","ラベルの AttachMethod プロパティに DataIndex の添付を指定する場合、ラベルを添付するデータ点のグループインデックスを取得または設定します。");
				_htDesc.Add(@"Gets or sets the label attachment method","ラベルの添付方法を取得または設定します。");
				_htDesc.Add(@"Gets or sets the label name","ラベル名を取得または設定します。");
				_htDesc.Add(@"Gets or sets the label visibility","ラベルを表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the left margin of the object.  If < 0, then the margin is calculated automatically","オブジェクトの左マージンを取得または設定します。負数の場合、マージンは自動的に調整されます。");
				_htDesc.Add(@"Gets or sets the legend orientation","凡例の向きを取得または設定します。");
				_htDesc.Add(@"Gets or sets the legend visibility","凡例を表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the line style","線のスタイルを取得または設定します。");
				// The location and size entries repeat the same sentence for ChartArea, legend,
				// label and object. Each variant is a separate key, so each text that is looked up
				// needs its own exact entry.
				_htDesc.Add(@"Gets or sets the location of the ChartArea in chart control client coordinates.  Modifying this value will change LocationDefault","グラフコントロールのクライアント座標で、ChartArea の位置を取得または設定します。この値を変更すると LocationDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the location of the legend in chart control client coordinates.  Modifying this value will change LocationDefault","グラフコントロールのクライアント座標で、凡例の位置を取得または設定します。この値を変更すると LocationDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the location of the object in chart control client coordinates.  Modifying this value will change LocationDefault","グラフコントロールのクライアント座標で、オブジェクトの位置を取得または設定します。この値を変更すると LocationDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the lower extent of the AlarmZone in Y axis data coordinates.","AlarmZone の Y 軸のデータ座標の下限を取得または設定します。");
				_htDesc.Add(@"Gets or sets the major grid lines object","主グリッド線のオブジェクトを取得または設定します。");
				_htDesc.Add(@"Gets or sets the margins of the ChartArea","ChartArea のマージンを取得または設定します。");
				_htDesc.Add(@"Gets or sets the maximum bubble size in a bubble chart","バブルチャートで、バブルの最大のサイズを取得または設定します。");
				_htDesc.Add(@"Gets or sets the maximum value of the axis","軸の最大値を取得または設定します。");
				_htDesc.Add(@"Gets or sets the method of annotation","使用する軸ラベルの方法を取得または設定します。");
				_htDesc.Add(@"Gets or sets the method used for calculating bubble size in a bubble chart.","バブルチャートで、計算したバブルサイズを使用する方法を取得または設定します。");
				_htDesc.Add(@"Gets or sets the minimum bubble size in a bubble chart","バブルチャートで、バブルの最小のサイズを取得または設定します。");
				_htDesc.Add(@"Gets or sets the minimum value of the axis","軸の最小値を取得または設定します。");
				_htDesc.Add(@"Gets or sets the minor grid lines object","副グリッド線のオブジェクトを取得または設定します。");
				_htDesc.Add(@"Gets or sets the name of the AlarmZone.  The name can be used for indexing or simple identification","AlarmZone の名前を取得または設定します。名前はインデックスとして使用したり、識別を簡単にするために使用します。");
				_htDesc.Add(@"Gets or sets the name of the ChartGroup.  Used for indexing and identification.","ChartGroup の名前を取得または設定します索引付けと識別を行うのに使用します。");
				_htDesc.Add(@"Gets or sets the near extent of the AlarmZone in X axis data coordinates.","AlarmZone の X 軸のデータ座標の左方向の限度を取得または設定します。");
				_htDesc.Add(@"Gets or sets the number of elements of the ChartDataArray","ChartDataArray の要素の数を取得または設定します。");
				_htDesc.Add(@"Gets or sets the object visibility","オブジェクトを表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the offset distance from an associated data point","関連するデータ点からのオフセットの距離を取得または設定します。");
				_htDesc.Add(@"Gets or sets the offset value used to vary diameter of the pie within the charting area.","グラフ領域内の円グラフの直径を変えるために使用するオフセット値を取得または設定します。");
				_htDesc.Add(@"Gets or sets the pattern of the line","線のパターンを取得または設定します。");
				_htDesc.Add(@"Gets or sets the percentage that bar elements in the same cluster overlap","同じクラスタの棒の要素が重なり合う割合を取得または設定します。");
				_htDesc.Add(@"Gets or sets the percentage that each bar cluster occupies.  The percentage applies to the closest clusters","各棒のクラスタが占有する割合を取得または設定します。割合は、最も近接した棒グループに対して適用されます。");
				_htDesc.Add(@"Gets or sets the placement of the annotation labels relative the axis (currently not implemented)","軸に関連するラベルテキストの位置を取得または設定します（現在は実装していません）。");
				_htDesc.Add(@"Gets or sets the PlotArea visibility","プロット領域を表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the point index of the data point to attach a label when the label specifies DataIndex attachment","ラベルの添付形式としてDataIndexを指定するとき、ラベルに添付するデータポイントのインデックスを取得または設定します。");
				_htDesc.Add(@"Gets or sets the position of the label relative it's specified location","指定した位置を基準にラベルの位置を取得または設定します。");
				_htDesc.Add(@"Gets or sets the primary text of the legend","凡例の一次テキストを取得または設定します。");
				_htDesc.Add(@"Gets or sets the primary text of the object","オブジェクトの一次テキストを取得または設定します。");
				_htDesc.Add(@"Gets or sets the right margin of the object.  If < 0, then the margin is calculated automatically","オブジェクトの右マージンを取得または設定します。負数の場合、マージンは自動的に調整されます。");
				_htDesc.Add(@"Gets or sets the series index of the data point to attach a label when the label specifies DataIndex attachment","ラベルの添付形式として DataIndex を指定するとき、ラベルに添付するデータポイントのデータセットインデックスを取得または設定します。");
				_htDesc.Add(@"Gets or sets the series label.","データセットのラベルを取得または設定します。");
				_htDesc.Add(@"Gets or sets the series offset for appropriate charts","グラフに適切なデータセットのオフセットを取得または設定します。");
				_htDesc.Add(@"Gets or sets the shape of the data point symbol","データポイントシンボルの形状を取得または設定します。");
				_htDesc.Add(@"Gets or sets the size of the ChartArea in chart control client coordinates.  Modifying this value will change SizeDefault.","グラフコントロールのクライアント座標で、ChartArea のサイズを取得または設定します。");
				_htDesc.Add(@"Gets or sets the size of the data point symbol","データポイントシンボルのサイズを取得または設定します。");
				_htDesc.Add(@"Gets or sets the size of the label in chart control client coordinates.  Modifying this value will change SizeDefault.","グラフコントロールのクライアント座標で、ラベルのサイズを取得または設定します。この値を変更すると SizeDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the size of the legend in chart control client coordinates.  Modifying this value will change SizeDefault.","グラフコントロールのクライアント座標で、凡例のサイズを取得または設定します。この値を変更すると SizeDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the size of the object in chart control client coordinates.  Modifying this value will change SizeDefault.","グラフコントロールのクライアント座標で、オブジェクトのサイズを取得または設定します。この値を変更すると SizeDefault が更新されます。");
				_htDesc.Add(@"Gets or sets the starting angle of Polar and Radar charts.  The angle is measured in degrees if the Degrees property is true, radians otherwise","Polar チャートおよび Radar チャートの表示開始角度を取得または設定します。この角度は、Degrees プロパティを True に設定すると度で表され、それ以外の場合はラジアンで表されます。");
				_htDesc.Add(@"Gets or sets the starting angle of the first Pie slice.  The angle is measured in degrees.","１番目の円グラフのセグメントの表示開始角度を取得または設定します。この角度は度で表されます。");
				_htDesc.Add(@"Gets or sets the symbol style","シンボルのスタイルを取得または設定します。");
				_htDesc.Add(@"Gets or sets the text alignment within the axis display.  Inherits from the ChartArea.","軸の表示内のテキストの配置を取得または設定します。ChartArea から継承されます。");
				_htDesc.Add(@"Gets or sets the text horizontal alignment","テキストの水平方向の配置を取得または設定します。");
				_htDesc.Add(@"Gets or sets the text vertical alignment","テキストの垂直方向の配置を取得または設定します。");
				_htDesc.Add(@"Gets or sets the textual caption of the axis","軸のテキストキャプションを取得または設定します。");
				_htDesc.Add(@"Gets or sets the thickness of the line","線の太さを取得または設定します。");
				_htDesc.Add(@"Gets or sets the top margin of the object.  If < 0, then the margin is calculated automatically","オブジェクトの上マージンを取得または設定します。負数の場合、マージンは自動的に調整されます。");
				_htDesc.Add(@"Gets or sets the type of chart to display","表示するグラフの種類を取得または設定します。");
				_htDesc.Add(@"Gets or sets the type of data layout.  (Currently not implemented)","データレイアウトの種類を取得または設定します（現在は実装していません）。");
				_htDesc.Add(@"Gets or sets the type of major tickmark","主目盛のスタイルを取得または設定します。");
				_htDesc.Add(@"Gets or sets the type of minor tickmark","副目盛のスタイルを取得または設定します。");
				_htDesc.Add(@"Gets or sets the type of shading applied to 3D areas of the chart.","グラフの 3D 領域に適用する塗りつぶしのタイプを取得または設定します。");
				_htDesc.Add(@"Gets or sets the units between major tick marks. Setting this value turns off AutoMajor.","主目盛の単位を取得または設定します。この値を設定すると AutoMajor が更新されます。");
				_htDesc.Add(@"Gets or sets the units between minor tick marks. Setting this value turns off AutoMinor.","副目盛の単位を取得または設定します。この値を設定すると AutoMinor が更新されます。");
				_htDesc.Add(@"Gets or sets the upper extent of the AlarmZone in Y axis data coordinates.","AlarmZone の Y 軸のデータ座標の上限を取得または設定します。");
				_htDesc.Add(@"Gets or sets the visibility of the AlarmZone","AlarmZone を表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets the whether the background is opaque","背景を不透明にするかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets the whether the PlotArea background is opaque.  Inherits from the ChartArea.","プロット領域の背景を不透明にするかどうか取得または設定します。ChartArea から継承されます。");
				_htDesc.Add(@"Gets or sets the whether the PlotArea is enclosed in a box (solid border)","プロット領域をボックス（実線ボーダー）で囲むかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets the X coordinate (data or client) when the label species Coordinate or DataCoordinate attachment","ラベルの AttachMethod プロパティを Coordinate または DataCoordinate に設定する場合、X座標（データまたはクライアント）を取得または設定します。");
				_htDesc.Add(@"Gets or sets the Y coordinate (data or client) when the label species Coordinate or DataCoordinate attachment","ラベルの AttachMethod プロパティを Coordinate または DataCoordinate に設定する場合、Y座標（データまたはクライアント）を取得または設定します。");
				_htDesc.Add(@"Gets or sets whether a connecting line is drawn to an associated data point","関連するデータ点を結んだ線を描画するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether axis and gridlines appear on top of the chart image","軸とグリッド線をグラフイメージ上に表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether figures drawn should be outlined in the PlotArea ForeColor.  Such figures include Bars, Pies, Areas, etc.","プロット領域の前景色で、描画するグラフの輪郭を描くかどうか取得または設定します。これらのグラフには、棒グラフ、円グラフ、エリアグラフなどが含まれます。");
				_htDesc.Add(@"Gets or sets whether filled candles represent falling values (true) or rising values (false)","塗り潰したローソク足が上昇値（False）を表すか、下降値（True）を表すかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether open candles are transparent (true) or filled with the series symbol color (false).","ローソク足を透明（True）にするか、またはデータセットのシンボルの色で塗り潰す（False）かを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether polar charts measured in radians should be annotated with Pi rations.","ラジアンで表されるポーラチャートにπ比の軸ラベルを表示するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether Radar charts should be filled.","レーダーチャートを塗りつぶすかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the axis is logarithmic","軸を対数表示にするかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the axis maximum value is calculated automatically","軸の最大値を自動的に計算するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the axis minimum value is calculated automatically","軸の最小値を自動的に計算するかどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the chart should stack the data (for appropriate chart types)","グラフのデータを積層型にするかどうかを取得または設定します（適用できるグラフのみ）");
				_htDesc.Add(@"Gets or sets whether the closing value is shown in a Hi-Lo-Open-Close chart","HiLoOpenClose チャートに終値を表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the opening and closing values of a Hi-Lo-Open-Close chart are represented by a horizontal line on both sides of the Hi-Lo bar","HiLoOpenCloseチャートの始値と終値を、高値-安値の棒の両側に横方向の線で表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the opening value is shown in a Hi-Lo-Open-Close chart","HiLoOpenClose チャートに始値を表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the series appears in the legend","データセットのラベルを凡例に表示するかどうかを取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the X and Y axes are inverted (swapped)","X 軸と Y 軸を反転する（入れ替える）かどうか取得または設定します。");
				_htDesc.Add(@"Gets or sets whether the X data values and Start value reflect angles in degrees (true) or radians (false) for Polar charts and Radar","ポーラチャートとレーダーチャートで、X 軸のデータ値と Start プロパティの値を度単位で表すかどうか取得または設定します。");
				// The entries from here on describe read-only members. A Hashtable keeps no
				// insertion order, so the layout of these lines has no effect on lookups. It only
				// decides which duplicate Add fails first.
				_htDesc.Add(@"Gets the AlarmZonesCollection","AlarmZonesCollection を取得します。");
				_htDesc.Add(@"Gets the Assembly File Version of the Chart as a string","アセンブリのファイルバージョンを文字列で取得します。");
				_htDesc.Add(@"Gets the Assembly Version of the Chart as a string","アセンブリのアセンブリバージョンを文字列で取得します。");
				_htDesc.Add(@"Gets the axes collection. This collection contains the X, Y and Y2 axes","軸のコレクションを取得します。このコレクションには、X 軸、Y 軸、Y2 軸が含まれます。");
				_htDesc.Add(@"Gets the axis name (X, Y or Y2)","軸の名前（X、Y、Y2）を取得します。");
				_htDesc.Add(@"Gets the axis name","軸の名前を取得します。");
				_htDesc.Add(@"Gets the background ChartGroup","ChartGroup の背景を取得します。");
				_htDesc.Add(@"Gets the border object","枠線のオブジェクトを取得します。");
				_htDesc.Add(@"Gets the chart footer","グラフのフッタを取得します。");
				_htDesc.Add(@"Gets the chart header","グラフのヘッダを取得します。");
				_htDesc.Add(@"Gets the chart legend","グラフの凡例を取得します。");
				_htDesc.Add(@"Gets the chart style","グラフのスタイルを取得します。");
				_htDesc.Add(@"Gets the ChartArea object.","ChartArea オブジェクトを取得します");
				_htDesc.Add(@"Gets the ChartArea style. Inherits from the C1Chart style","ChartArea のスタイルを取得します。C1Chart のスタイルから継承されます。");
				_htDesc.Add(@"Gets the ChartData object.  The ChartData object contains the numerical series to be charted and display information for each series","ChartData オブジェクトを取得します。ChartData オブジェクトには、各データセットの情報をグラフ化して表示する数値データセットが含まれています。");
				_htDesc.Add(@"Gets the ChartDataArray object for the PointF data","PointF データによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataArray object for the X data","X 軸のデータによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataArray object for the Y data","Y 軸のデータによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataArray object for the Y1 data","Y1 軸のデータによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataArray object for the Y2 data","Y2 軸のデータによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataArray object for the Y3 data","Y3 軸のデータによる ChartDataArray オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartDataSeriesCollection object for the current ChartGroup","現在の ChartGroup オブジェクトによる ChartDataSeriesCollection オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartGroups object.  Each ChartGroup contains information related to data values and appearance","ChartGroups オブジェクトを取得します。各 ChartGroup にはデータ値に関連する情報と外観に関連する情報が含まれています。");
				_htDesc.Add(@"Gets the ChartGroupsCollection object","ChartGroupsCollection オブジェクトを取得します。");
				_htDesc.Add(@"Gets the ChartLabels object","ChartLabels オブジェクトを取得します。");
				_htDesc.Add(@"Gets the current series","現在のデータセットを取得します。");
				// This key differs from the earlier "Gets or sets the data hole value" key in
				// wording and in its trailing period, so the two are separate entries even though
				// their Japanese values are identical.
				_htDesc.Add(@"Gets the data hole value.","データ欠損値を取得または設定します。");
				_htDesc.Add(@"Gets the DefaultLabelStyle.  All labels inherit from this Style.","DefaultLabelStyle オブジェクトを取得します。すべてのラベルはこのオブジェクトから継承されます。");
				_htDesc.Add(@"Gets the foreground ChartGroup","前面の ChartGroup オブジェクトを取得します。");
				_htDesc.Add(@"Gets the LabelsCollection","LabelsCollection オブジェクトを取得します。");
				_htDesc.Add(@"Gets the legend style. The legend style inherits from the C1Chart style","凡例のスタイルを取得します。凡例のスタイルは C1Chart のスタイルから継承されます。");
				_htDesc.Add(@"Gets the location of the label in chart control client coordinates.","グラフコントロールのクライアント座標でラベルの位置を取得します。");
				_htDesc.Add(@"Gets the location of the PlotArea in chart control client coordinates.","グラフコントロールのクライアント座標で、プロット領域の位置を取得します。");
				_htDesc.Add(@"Gets the maximum X value of all series","すべてのデータセットの X 軸の最大値を取得します。");
				_htDesc.Add(@"Gets the maximum Y value of all series","すべてのデータセットの Y 軸の最大値を取得します。");
				_htDesc.Add(@"Gets the minimum X value of all series","すべてのデータセットの X 軸の最小値を取得します。");
				_htDesc.Add(@"Gets the minimum Y value of all series","すべてのデータセットの Y 軸の最小値を取得します。");
				_htDesc.Add(@"Gets the number of ChartGroups","ChartGroup の数を取得します。");
				_htDesc.Add(@"Gets the number of points in the series","データセット内のデータポイントの数を取得します。");
				_htDesc.Add(@"Gets the number of ValueLabels in the collection","コレクション内の ValueLabels の数を取得します。");
				// This key ends with a space after "parent object". A lookup that uses trimmed
				// text would miss it and get no translation.
				_htDesc.Add(@"Gets the object style.  A object's style usually inherits from its parent object ","オブジェクトのスタイルを取得します。オブジェクトのスタイルは通常、親オブジェクトのスタイルから継承されます。");
				_htDesc.Add(@"Gets the PlotArea object","PlotArea オブジェクトを取得します。");
				_htDesc.Add(@"Gets the size of the PlotArea in chart control client coordinates.","グラフコントロールのクライアント座標で、プロット領域のサイズを取得します。");
				_htDesc.Add(@"Gets the specified AlarmZone from the collection by name","名前で指定した AlarmZone をコレクションから取得します。");
				_htDesc.Add(@"Gets the specified AlarmZone from the collection by numeric index","インデックス値で指定した AlarmZone をコレクションから取得します。");
				_htDesc.Add(@"Gets the specified ChartDataSeries by numeric index","数値インデックスによって、指定した ChartDataSeries を取得します。");
				_htDesc.Add(@"Gets the specified ChartDataSeries from the collection by numeric index","数値インデックスによって、指定した ChartDataSeries をコレクションから取得します。");
				_htDesc.Add(@"Gets the specified ChartGroup by numeric index","数値インデックスによって、指定した ChartGroup を取得します。");
				_htDesc.Add(@"Gets the specified label from the collection by name","名前によって、指定したラベルをコレクションから取得します。");
				// "numeric" here and "numerical" on the next line are distinct keys with the same
				// Japanese value, so a lookup with either spelling finds a translation.
				_htDesc.Add(@"Gets the specified label from the collection by numeric index","数値インデックスによって、指定したラベルをコレクションから取得します。");
				_htDesc.Add(@"Gets the specified label from the collection by numerical index","数値インデックスによって、指定したラベルをコレクションから取得します。");
				_htDesc.Add(@"Gets the specified value label by index","インデックスによって、指定したラベルを取得します。");
				_htDesc.Add(@"Gets the specified value label with the matching DateTime value","DateTime 値のマッチングによって、指定した値ラベルを取得します。");
				_htDesc.Add(@"Gets the specified value label with the matching numeric value","数値のマッチングによって、指定した値ラベルを取得します。");
				_htDesc.Add(@"Gets the specified value label with the matching text","テキストのマッチングによって、指定した値ラベルを取得します。");
				_htDesc.Add(@"Gets the Style object of the label.  Inherits from the ChartLabels.DefaultLabelStyle property","ラベルの Style オブジェクトを取得します。ChartLabels.DefaultLabelStyle プロパティから継承されます。");
				_htDesc.Add(@"Gets the ValueLabels collection for this axis","この軸の ValueLabels コレクションを取得します。");
				_htDesc.Add(@"Gets the View3D object.","View3D オブジェクトを取得します。");
				_htDesc.Add(@"Gets the X axis","X 軸を取得します。");
				_htDesc.Add(@"Gets the Y axis","Y  軸を取得します。");
				_htDesc.Add(@"Gets the Y2 axis","Y2  軸を取得します。");
				_htDesc.Add(@"Returns the maximum X value of the series point data array","データセットのデータ点配列の X 軸の最大値を返します。");
				_htDesc.Add(@"Returns the maximum Y value of the series point data array","データセットのデータ点配列の Y 軸の最大値を返します。");
				_htDesc.Add(@"Returns the minimum X value of the series point data array","データセットのデータ点配列の X 軸の最小値を返します。");
				_htDesc.Add(@"Returns the minimum Y value of the series point data array","データセットのデータ点配列の Y 軸の最小値を返します。");
				_htDesc.Add(@"Use 3D effects for the group.","データのグラフ化に3D効果を使用します。");
				// Category names go in their own table, apart from descriptions and general
				// strings. A short name such as "Misc" therefore cannot collide with an entry of
				// the same text in another table.
				_htCat.Add(@"Appearance","表示");
				_htCat.Add(@"Behavior","動作");
				_htCat.Add(@"Label Text","ラベルテキスト");
				_htCat.Add(@"Misc","その他");
				_htCat.Add(@"Titles","タイトル");
				_htCat.Add(@"Value Options","値オプション");
				_htCat.Add(@"Version Information","バージョン情報");
				// The general strings start with error messages and then move on to captions and
				// text fragments. All of them share one table, so each English text can appear
				// only once here.
				_htGetStr.Add(@"Alarm zones must have unique names.","アラームゾーン名は一意でなければなりません。");
				_htGetStr.Add(@"An array is required","配列が必要です");
				_htGetStr.Add(@"Array types are not valid in this case","配列の形式が正しくありません");
				_htGetStr.Add(@"Double value < Single.NegativeInfinity","倍精度値 < Single.NegativeInfinity");
				_htGetStr.Add(@"Double value > Single.PositiveInfinity","倍精度値 > Single.PositiveInfinity");
				_htGetStr.Add(@"Groups must have unique names.","グループ名は一意でなければなりません。");
				_htGetStr.Add(@"Infinite value encountered","無限値が見つかりました");
				_htGetStr.Add(@"Invalid data array type","データ配列形式が無効です");
				_htGetStr.Add(@"Invalid data type","データ形式が無効です");
				_htGetStr.Add(@"Largest DateTime value exceeded","DateTime の最大値を超えています");
				_htGetStr.Add(@"Largest decimal value exceeded","Decimal の最大値を超えています");
				_htGetStr.Add(@"Largest Int32 value exceeded","Int32 の最大値を超えています");
				_htGetStr.Add(@"Largest Int64 value exceeded","Int64 の最大値を超えています");
				_htGetStr.Add(@"Pie slice does not exist","円のセグメントが存在しません");
				_htGetStr.Add(@"Point data does not return double","ポイントデータが倍精度値を返していません");
				_htGetStr.Add(@"PointF array required","PointF 配列が必要です");
				_htGetStr.Add(@"PointF or PointF array type required","PointF や PointF 配列形式が必要です");
				_htGetStr.Add(@"PointF required","PointF が必要です");
				_htGetStr.Add(@"Smallest DateTime value exceeded","DateTime の最小値を超えています");
				_htGetStr.Add(@"Smallest decimal value exceeded","Decimal の最小値を超えています");
				_htGetStr.Add(@"Smallest Int32 value exceeded","Int32 の最小値を超えています");
				_htGetStr.Add(@"Smallest Int64 value exceeded","Int64 の最小値を超えています");
				_htGetStr.Add(@"Undefined value encountered","未定義の値が見つかりました");
				// These keys begin with a space or with a comma and space, and each translation
				// keeps the same leading characters. Joining translated pieces therefore gives the
				// same spacing as joining the English ones. For example, "Bar chart" + ", stacked"
				// + ", 3D" becomes "棒グラフ" + ", 積層" + ", 3D", which is "棒グラフ, 積層, 3D".
				_htGetStr.Add(@" data for series: "," データセット：");
				_htGetStr.Add(@", 3D",", 3D");
				_htGetStr.Add(@", filled",", 塗りつぶし");
				_htGetStr.Add(@", lines",", 結線");
				_htGetStr.Add(@", smooth lines",", 曲線");
				_htGetStr.Add(@", stacked",", 積層");
				_htGetStr.Add(@", symbols",", シンボル");
				// {0} is a composite-format placeholder, and the Japanese text keeps it, moved to
				// the front. string.Format with one argument therefore fills it in either
				// language. A translation using a higher index such as {1} would make
				// string.Format throw FormatException when given only one argument.
				_htGetStr.Add(@"About {0}...","{0} のバージョン情報...");
				_htGetStr.Add(@"Angle","角度");
				_htGetStr.Add(@"Area chart","エリアグラフ");
				_htGetStr.Add(@"Bar chart","棒グラフ");
				_htGetStr.Add(@"Bubble chart","バブルチャート");
				_htGetStr.Add(@"Candle chart","ローソク足チャート");
				// This caption, and the other "... " captions below, end in a trailing space that
				// both the key and the translation keep. A lookup has to include that space to
				// match.
				_htGetStr.Add(@"Chart Properties... ","グラフのプロパティ... ");
				_htGetStr.Add(@"Chart Wizard","グラフウィザード");
				_htGetStr.Add(@"Chart Wizard... ","グラフウィザード... ");
				// This string has the layout of a FileDialog.Filter: display text and pattern
				// pairs separated by |. The translation changes only the display text and keeps
				// both patterns, so it still splits into four parts. An odd number of parts would
				// make FileDialog reject the filter with ArgumentException.
				_htGetStr.Add(@"Chart xml files(*.chart2dxml)|*.chart2dxml|All files (*.*)|*.*","Chart xml ファイル(*.chart2dxml)|*.chart2dxml|すべてのファイル (*.*)|*.*");
				// Close, Open, High and Low are translated as price terms (終値, 始値, 高値, 安値),
				// matching the Hi-Lo-Open-Close chart entries. Keys are shared across this whole
				// table, so any lookup of plain "Open" or "Close" here gets the price meaning.
				_htGetStr.Add(@"Close","終値");
				_htGetStr.Add(@"Finish","完了");
				_htGetStr.Add(@"Hi-low chart","HiLo チャート");
				_htGetStr.Add(@"Hi-low-open-close chart","HiLoOpenClose チャート");
				_htGetStr.Add(@"High","高値");
				_htGetStr.Add(@"Invalid input for cell.  Original data restored.","セルへの入力値が不正です。以前の値に戻します。");
				_htGetStr.Add(@"Item","項目");
				_htGetStr.Add(@"Load chart description from file","グラフの詳細をファイルから読み込む");
				_htGetStr.Add(@"Load Chart... ","グラフの読み込み... ");
				_htGetStr.Add(@"Low","安値");
				_htGetStr.Add(@"Next >","次へ >");
				_htGetStr.Add(@"Open","始値");
				_htGetStr.Add(@"Pie chart","円グラフ");
				_htGetStr.Add(@"Polar chart","ポーラチャート");
				_htGetStr.Add(@"Radar chart","レーダーチャート");
				_htGetStr.Add(@"Radius","半径");
				_htGetStr.Add(@"Save chart description to file","グラフの詳細をファイルへ保存");
				_htGetStr.Add(@"Save Chart... ","グラフの保存... ");
				_htGetStr.Add(@"X-Y chart","X-Y グラフ");
	
				// Control texts for the Chart2dDataEditor form. The & marks a Windows Forms access
				// key, and each translation keeps the same letter in parentheses. For example,
				// "&Cancel" becomes "キャンセル(&C)", so Alt+C still triggers the button after
				// translation.
				_htCtl.Add(@"&Cancel","キャンセル(&C)");
				_htCtl.Add(@"&OK","OK(&O)");
				// This entry maps text to itself, as propertyGrid1, textBox1 and OK do below. A
				// lookup still finds a hit, and the displayed text stays the same.
				_htCtl.Add(@"Chart2dDataEditor","Chart2dDataEditor");
				// Control texts for ChartWizardForm. These keys carry no & marker, so "Cancel" and
				// "OK" here are different keys from "&Cancel" and "&OK" in the editor table and
				// will not match each other's texts.
				_htDlg.Add(@"< Back","< 戻る");
				_htDlg.Add(@"Add","追加");
				_htDlg.Add(@"Apply","適用");
				_htDlg.Add(@"Cancel","キャンセル");
				_htDlg.Add(@"Chart Properties","グラフのプロパティ");
				// Labels ending in an ASCII colon map to texts ending in the full-width colon ：.
				// The key still needs the ASCII colon to match.
				_htDlg.Add(@"Chart sub-type:","形式：");
				_htDlg.Add(@"Chart type:","グラフの種類：");
				_htDlg.Add(@"Data series","データセット");
				_htDlg.Add(@"Data","データ");
				_htDlg.Add(@"Gallery","グラフ種");
				_htDlg.Add(@"OK","OK");
				_htDlg.Add(@"PropertyGrid","プロパティグリッド");
				_htDlg.Add(@"propertyGrid1","propertyGrid1");
				_htDlg.Add(@"Remove","削除");
				_htDlg.Add(@"Style","スタイル");
				_htDlg.Add(@"Text","テキスト");
				_htDlg.Add(@"textBox1","textBox1");
				_htDlg.Add(@"View","外観");
				// This value is the same text as the "Appearance" category's value. The two are in
				// different tables, and values may repeat freely anyway; only keys must be unique
				// within one table.
				_htDlg.Add(@"Visible","表示");

				// Registers each per-form table under its form name. The stored value is the
				// Hashtable object itself, not a copy, so the caller reaches the control texts
				// through _htForms, and later changes to _htCtl or _htDlg would show there too. A
				// second call that reaches this point with the same _htForms throws on the
				// duplicate form name.
				_htForms.Add("Chart2dDataEditor",_htCtl);
				_htForms.Add("ChartWizardForm",_htDlg);
			}
		}
	}
}
