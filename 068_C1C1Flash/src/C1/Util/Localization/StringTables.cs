/*
 * Fills four caller-supplied Hashtables with English-to-Japanese text pairs when the locale name
 * starts with "ja", and leaves them untouched for any other locale, including every English one.
 * The overload without a locale reads the current culture's name and forwards to the one that
 * takes it. htDesc receives member descriptions, htCat category names, and htGetStr messages and
 * captions. htForms receives one nested Hashtable per dialog, keyed by a form name. Every entry
 * goes in through Hashtable.Add, so the tables must not already hold these keys: a second call on
 * the same tables throws ArgumentException at its first Add.
 */
using System;
using System.Collections;
using System.Globalization;

namespace C1.Util.Localization
{
	/// <summary>
	/// Provides a set of string tables where the original strings and the corresponding localized versions are defined.
	/// </summary>
	/// <remarks>
	/// The original strings are specified as the keys of the Hashtable, while the localized versions are the values.
	/// </remarks>
	internal class StringTables
	{
		/// <summary>
		/// Initializes the string tables for the current locale.
		/// </summary>
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms)
		{
			// CultureInfo.CurrentCulture.Name gives names such as "ja-JP" or "en-US". With "ja-JP"
			// the Japanese entries are added, while "en-US" or "de-DE" leave all four tables as
			// they were. The culture is read only at call time, so changing the thread culture
			// later does not refill tables that were already initialized.
			InitTables(htDesc, htCat, htGetStr, htForms, CultureInfo.CurrentCulture.Name);
		}

		/// <summary>
		/// Initializes the string tables for the given locale (specified in '[language abbrev.][[-][Country]]' form).
		/// </summary>
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, Hashtable htGetStr, Hashtable htForms, string locale)
		{
			// English, default. Do nothing
			if (locale.StartsWith("en"))
				return;

			// Japanese
			if (locale.StartsWith("ja"))
			{
				// Each htDesc key is an English description. Hashtable compares string keys by
				// exact, case-sensitive equality, so the text looked up must match the key
				// character for character, or it finds no entry. Because Add throws on a key that
				// is already present, a repeated key here stops initialization at that line. In
				// that case htCat, htGetStr and htForms stay unfilled.
				htDesc.Add("Gets the width of the page in logical pixel unit.", "ページの幅を論理ピクセル単位で取得します。");
				htDesc.Add("Gets the height of the page in logical pixel unit.", "ページの高さを論理ピクセル単位で取得します。");
				htDesc.Add("Gets or sets the world transformation for this page.", "このページに対するワールド変換を取得または設定します。");
				htDesc.Add("Draws a line connecting the two points specified by coordinate pairs.", "座標ペアで指定される２点を結ぶ線を描画します。");
				// The Point and PointF variants differ only in the type name. They remain two
				// separate keys, so both must be kept distinct for Add to succeed.
				htDesc.Add("Draws a series of line segments that connect an array of Point structures.", "Point 構造体の配列を結ぶ一連の線分を描画します。");
				htDesc.Add("Draws a series of line segments that connect an array of PointF structures.", "PointF 構造体の配列を結ぶ一連の線分を描画します。");
				htDesc.Add("Draws a polygon defined by an array of Point structures.", "Point 構造体の配列で定義される多角形を描画します。");
				htDesc.Add("Draws a polygon defined by an array of PointF structures.", "PointF 構造体の配列で定義される多角形を描画します。");
				htDesc.Add("Draws a rectangle specified by a Rectangle structure.", "Rectangle 構造体で指定される四角形を描画します。");
				htDesc.Add("Draws a rectangle specified by a RectangleF structure.", "RectangleF 構造体で指定される四角形を描画します。");
				htDesc.Add("Draws a rectangle specified by a coordinate pair, a width, and a height.", "幅と高さの座標ペアで指定される四角形を描画します。");
				htDesc.Add("Draws a round corner rectangle specified by a Rectangle structure.", "Rectangle 構造体で指定される角丸四角形を描画します。");
				htDesc.Add("Draws a round corner rectangle specified by a RectangleF structure.", "RectangleF 構造体で指定される角丸四角形を描画します。");
				htDesc.Add("Draws a series of rectangles specified by Rectangle structures.", "Rectangle 構造体で指定される一連の四角形を描画します。");
				htDesc.Add("Draws a series of rectangles specified by RectangleF structures.", "RectangleF 構造体で指定される一連の四角形を描画します。");
				htDesc.Add("Draws an ellipse specified by a bounding Rectangle structure.", "境界の Rectangle 構造体で指定される楕円形を描画します。");
				htDesc.Add("Draws an ellipse specified by a bounding RectangleF structure.", "境界の RectangleF 構造体で指定される楕円形を描画します。");
				htDesc.Add("Draws an ellipse defined by a bounding rectangle specified by a pair of coordinates, a height, and a width.", "高さと幅の座標ペアで指定される境界の四角形によって定義される楕円形を描画します。");
				htDesc.Add("Draws an arc representing a portion of an ellipse specified by a Rectangle structure.", "Rectangle 構造体で指定される楕円形の一部分を表す円弧を描画します。");
				htDesc.Add("Draws an arc representing a portion of an ellipse specified by a RectangleF structure.", "RectangleF 構造体で指定される楕円形の一部分を表す円弧を描画します。");
				htDesc.Add("Draws an arc representing a portion of an ellipse specified by a pair of coordinates, a width, and a height.", "高さと幅の座標ペアで指定される楕円形の一部分を表す円弧を描画します。");
				htDesc.Add("Draws a pie shape defined by an ellipse specified by a Rectangle structure and two radial lines.", "Rectangle 構造体と２つの半径で指定される楕円形で定義される扇形を描画します。");
				htDesc.Add("Draws a pie shape defined by an ellipse specified by a RectangleF structure and two radial lines.", "RectangleF 構造体と２つの半径で指定される楕円形で定義される扇形を描画します。");
				htDesc.Add("Draws a pie shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.", "幅と高さの座標ペアおよび２つの半径で指定される楕円形で定義される扇形を描画します。");
				htDesc.Add("Draws a chord shape defined by an ellipse specified by a Rectangle structure and two radial lines.", "Rectangle 構造体と２つの半径で指定される楕円形で定義される弦形を描画します。");
				htDesc.Add("Draws a chord shape defined by an ellipse specified by a RectangleF structure and two radial lines.", "RectangleF 構造体と２つの半径で指定される楕円形で定義される弦形を描画します。");
				htDesc.Add("Draws a chord shape defined by an ellipse specified by a coordinate pair, a width, and a height and two radial lines.", "高さと幅の座標ペアおよび２つの半径で指定される楕円形で定義される弦形を描画します。");
				// The key contains the accented "é" of "Bézier", so only text spelled with that
				// same character, and not "Bezier", finds this entry.
				htDesc.Add("Draws a Bézier spline defined by four Point structures.", "４つの Point 構造体で定義されるベジェ曲線を描画します。");
				htDesc.Add("Draws a Bézier spline defined by four PointF structures.", "４つの PointF 構造体で定義されるベジェ曲線を描画します。");
				htDesc.Add("Draws a Bézier spline defined by four ordered pairs of coordinates that represent points.", "順序付けられた４点の座標によって定義されるベジェ曲線を描画します。");
				htDesc.Add("Draws a series of Bézier splines from an array of Point structures.", "Point 構造体によって指定されるベジェ曲線を描画します。");
				htDesc.Add("Draws a series of Bézier splines from an array of PointF structures.", "PointF 構造体によって指定されるベジェ曲線を描画します。");
				htDesc.Add("Draws a GraphicsPath object.", "GraphicsPath オブジェクトを描画します。");
				htDesc.Add("Fills the interior of a rectangle specified by a Rectangle structure.", "Rectangle 構造体によって指定される四角形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a rectangle specified by a RectangleF structure.", "RectangleF 構造体によって指定される四角形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a rectangle specified by a pair of coordinates, a width, and a height.", "幅と高さの座標ペアで指定される四角形の内部を塗りつぶします。");
				htDesc.Add("Fills a round corner rectangle specified by a Rectangle structure.", "Rectangle 構造体で指定される角丸四角形の内部を塗りつぶします。");
				htDesc.Add("Fills a round corner rectangle specified by a RectangleF structure.", "RectangleF 構造体で指定される角丸四角形の内部を塗りつぶします。");
				htDesc.Add("Fills a series of rectangles specified by Rectangle structures.", "Rectangle 構造体で指定される一連の四角形の内部を塗りつぶします。");
				htDesc.Add("Fills a series of rectangles specified by RectangleF structures.", "RectangleF 構造体で指定される一連の四角形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of an ellipse defined by a bounding rectangle specified by a Rectangle structure.", "Rectangle 構造体で指定される境界長方形によって指定される楕円形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of an ellipse defined by a bounding rectangle specified by a RectangleF structure.", "RectangleF 構造体で指定される境界長方形によって指定される楕円形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.", "幅と高さの座標ペアで指定される境界長方形によって指定される楕円形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a polygon defined by an array of points specified by Point structures.", "Point 構造体で指定される点の配列によって指定される多角形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a polygon defined by an array of points specified by PointF structures.", "PointF 構造体で指定される点の配列によって指定される多角形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a pie section defined by an ellipse specified by a Rectangle structure and two radial lines.", "Rectangle 構造体および２つの半径で指定される楕円形によって指定される扇形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a pie section defined by an ellipse specified by a RectangleF structure and two radial lines.", "RectangleF 構造体および２つの半径で指定される楕円形によって指定される扇形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a pie section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial lines.", "幅と高さの座標ペアおよび２つの半径で指定される楕円形によって指定される扇形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a chord defined by an ellipse specified by a Rectangle structure.", "Rectangle 構造体で指定される楕円形によって定義される弦形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a chord defined by an ellipse specified by a RectangleF structure.", "RectangleF 構造体で指定される楕円形によって定義される弦形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a chord section defined by an ellipse specified by a pair of coordinates, a width, and a height and two radial angle.", "幅と高さの座標ペアおよび２つの半径で指定される楕円形によって定義される弦形の内部を塗りつぶします。");
				htDesc.Add("Fills the interior of a GraphicsPath object.", "GraphicsPath オブジェクトの内部を塗りつぶします。");
				htDesc.Add("Draws the specified Image object at the specified location and with the original size.", "指定した場所にオリジナルのサイズで、指定した Image オブジェクトを描画します。");
				htDesc.Add("Draws the image represented by the specified Icon object within the area specified by a Rectangle structure.", "Rectangle 構造体で指定した領域内に、指定した Icon オブジェクトで表されるイメージを描画します。");
				htDesc.Add("Draws the specified text string at the specified location with the specified Brush and Font objects.", "指定した場所に指定した Brush および Font オブジェクトで、指定したテキスト文字列を描画します。");
				htDesc.Add("Draws the specified text string at the specified location with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.", "指定した場所に指定した Brush および Font オブジェクトで、指定した StrignFormat オブジェクトの書式属性を用いて、指定したテキスト文字列を描画します。");
                htDesc.Add("Draws Html string.", "HTML 文字列を描画します。");
				// The key has two spaces after "Font object", and lookup text needs exactly the
				// same spacing to match.
				htDesc.Add("Measures the specified string when drawn with the specified Font object  and formatted with the specified StringFormat object.", "指定した StringFormat オブジェクトを用いて書式付けして、指定した Font オブジェクトを用いて描画するとき、指定した文字列を測定します。");
				htDesc.Add("Measures the specified string when drawn with the specified Font object.", "指定した Font オブジェクトで描画するとき、指定した文字列を測定します。");
				// The two Multiply descriptions differ only by the trailing "in the specified
				// order" clause, which is enough to make them separate keys with separate
				// translations.
				htDesc.Add("Multiplies the world transformation of this page object and specified the Matrix object.", "このページオブジェクトのワールド変換および指定された Matrix オブジェクトの積を計算します。");
				htDesc.Add("Multiplies the world transformation of this page object and specified the Matrix object in the specified order.", "このページオブジェクトのワールド変換および指定された順序で指定された Matrix オブジェクトの積を計算します。");
				htDesc.Add("Resets the world transformation matrix of this page object to the identity matrix.", "このページオブジェクトのワールド変換行列を単位行列へリセットします。");
				htDesc.Add("Applies the specified rotation to the transformation matrix of this page object.", "このページオブジェクトのトランスフォーム行列へ指定した回転を適用します。");
				htDesc.Add("Applies the specified rotation to the transformation matrix of this page object in the specified order.", "このページオブジェクトのトランスフォーム行列へ指定した回転を指定した順に適用します。");
				htDesc.Add("Applies the specified scaling operation to the transformation matrix of this page object by prepending it to the object's transformation matrix.", "オブジェクトの変換行列を準備して、このページオブジェクトのトランスフォーム行列へ指定した倍率操作を適用します。");
				htDesc.Add("Applies the specified scaling operation to the transformation matrix of this page object in the specified order.", "このページオブジェクトのトランスフォーム行列へ、指定した倍率操作を指定した順に適用します。");
				htDesc.Add("Applies the specified translation to the transformation matrix of this page object in the specified order.", "このページオブジェクトのトランスフォーム行列へ、指定した変換を指定した順に適用します。");

				// From here the descriptions cover canvas, movie, slide and UI-element members
				// rather than page drawing. All of them share htDesc with the drawing descriptions
				// above, so similar texts such as the width of the canvas, of the movie and of the
				// slide each need their own exact key.
				htDesc.Add("Gets or sets the width of the canvas.", "キャンバスの幅を設定または取得します。");
				htDesc.Add("Gets or sets the height of the canvas.", "キャンバスの高さを設定または取得します。");
				htDesc.Add("Clears all the content of the canvas.", "キャンバスの内容をすべてクリアします。");
				htDesc.Add("Renders the flash content to a SWF file.", "SWF ファイルにフラッシュの内容をレンダリングします。");
				htDesc.Add("Renders the flash content to a memory stream.", "メモリストリームにフラッシュの内容をレンダリングします。");
				htDesc.Add("Initialize a new instance of C1FlashMovie object.", "C1FlashMovie オブジェクトの新規インスタンスを初期化します。");
				htDesc.Add("Initialize a new instance of C1FlashMovie object with the specified width and height.", "C1FlashMovie オブジェクトの新規インスタンスを指定した幅と高さで初期化します。");
				htDesc.Add("Initialize a new instance of C1FlashMovie object with the specified width, height and frame rate.", "C1FlashMovie オブジェクトの新規インスタンスを指定した幅と高さおよびフレームの比率で初期化します。");
				htDesc.Add("Gets or sets the frame rate of the movie.", "ムービーのフレーム率を設定または取得します。");
				htDesc.Add("Gets or sets the width of the movie.", "ムービーの幅を設定または取得します。");
				htDesc.Add("Gets or sets the height of the movie.", "ムービーの高さを設定または取得します。");
				htDesc.Add("Gets a frame object from the index.", "インデックスからフレームオブジェクトを取得します。");
				htDesc.Add("Cleans the movie.", "ムービーをクリーンアップします。");
				htDesc.Add("Initialize a new instance of C1FlashSlide object.", "C1FlashSlide オブジェクトの新規インスタンスを初期化します。");
				htDesc.Add("Cleans all the slide pages.", "スライドのページをすべてクリーンアップします。");
				htDesc.Add("Gets or sets the buttion image index, this property is used for persisting and not visible for user.", "ボタンイメージのインデックスを設定または取得します。このプロパティは存在しますが、ユーザーには非表示です。");
				htDesc.Add("Gets or sets the layout information for the navigation button.", "ナビゲーションボタンに対するレイアウト情報を設定または取得します。");
				htDesc.Add("Gets or sets properties for Page Header.", "ページヘッダに対するプロパティを設定または取得します。");
				htDesc.Add("Gets or sets properties for Page Footer.", "ページフッタに対するプロパティを設定または取得します。");
				htDesc.Add("Gets or sets properties for Page Number.", "ページ数に対するプロパティを設定または取得します。");
				htDesc.Add("Gets the number of slide pages.", "スライドのページ数を取得します。");
				htDesc.Add("Gets or sets the back ground color.", "背景色を設定または取得します。");
				htDesc.Add("Gets or sets the width of the slide.", "スライドの幅を設定または取得します。");
				htDesc.Add("Gets or sets the height of the slide.", "スライドの高さを設定または取得します。");
				htDesc.Add("Gets or sets slide mode.", "スライドのモードを設定または取得します。");
                // The allowed range for this interval is given separately by the Interval message
                // in htGetStr, which states 10 to 100000.
                htDesc.Add("Gets or sets the interval time between pages in millisecond.", "ページ間のインターバルタイムをミリ秒で設定または取得します。");
                htDesc.Add("Adds a new slide page.", "新規のスライドページを追加します。");
                htDesc.Add("Gets a FPage object by the index.", "インデックスで FPage オブジェクトを取得します。");
                htDesc.Add("Creates the button object for First Button.", "最初のボタンに対するボタンオブジェクトを作成します。");
                htDesc.Add("Creates the button object for Previous Button.", "前へのボタンに対するボタンオブジェクトを作成します。");
                htDesc.Add("Creates the button object for Next Button.", "次へのボタンに対するボタンオブジェクトを作成します。");
				htDesc.Add("Creates the button object for Last Button.", "最後のボタンに対するボタンオブジェクトを作成します。");
				htDesc.Add("Creates the text object for page header.", "ページヘッダに対するテキストオブジェクトを作成します。");
				htDesc.Add("Creates the text object for page footer.", "ページフッタに対するテキストオブジェクトを作成します。");
				htDesc.Add("Creates the text object for page number by the index.", "インデックスでページ数に対するテキストオブジェクトを作成します。");
                htDesc.Add("Renders all the pages to a SWF file.", "全てのページを SWF ファイルにレンダリングします。");
				htDesc.Add("Renders all the pages to a memory stream.", "全てのページをメモリのストリームにレンダリングします。");
				// The UI-element descriptions form a group whose keys differ only in the property
				// named: location, size, text, font, fore ground color and visibility.
				htDesc.Add("Gets or sets the location of the UI element.", "UI 要素の位置を取得または設定します。");
				htDesc.Add("Gets or sets the size of the UI element.", "UI 要素のサイズを取得または設定します。");
				htDesc.Add("Gets or sets the text of the UI element.", "UI 要素のテキストを取得または設定します。");
				htDesc.Add("Gets or sets the font of the UI element.", "UI 要素のフォントを取得または設定します。");
                htDesc.Add("Gets or sets the fore ground color of the UI element.", "UI 要素の前景色を取得または設定します。");
				htDesc.Add("Gets or sets the visibility of the UI element.", "UI 要素を表示するかどうかを取得または設定します。");
                htDesc.Add("Gets or sets the value determines whether the UI element resize itself automatically base on its content.", "UI 要素がその内容を元に自分自身を自動的にリサイズするかどうかを示す値を取得または設定します。");
                htDesc.Add("Resets the coordinate transformation caused by previous call on Translate, Rotate or Scale methods.", "Translate、Rotate、Scale メソッド上で以前の呼び出しによって発生した座標の変換をリセットします。");
                htDesc.Add("Gets or sets the images for customized buttons.", "カスタマイズボタンのイメージを取得または設定します");
                htDesc.Add("Prepends the specified translation to the transformation matrix of this page object.", "このページオブジェクトの変換行列の前に、指定した平行移動を付加します。");
                htDesc.Add("Draws the image represented by the specified Icon object at the specified coordinates.", "指定した Icon オブジェクトによって表されるイメージを指定した座標に描画します。");
                htDesc.Add("Draws the specified Image object at the specified location and with the specified size.", "指定した位置に指定したサイズで、指定した Image オブジェクトを描画します。");
				htDesc.Add("Draws the specified text string in the specified rectangle with the specified Brush and Font objects.", "指定した Brush オブジェクトと Font オブジェクトで、指定した文字列を指定した四角形内に描画します。");
				htDesc.Add("Draws the specified text string in the specified rectangle with the specified Brush and Font objects using the formatting attributes of the specified StringFormat object.", "指定した StringFormat オブジェクトの書式属性を使用して、指定した Brush オブジェクトおよび Font オブジェクトで、指定した四角形に指定した文字列を描画します。");
	
				// htCat maps category names, and exactly eleven are given here. A category name
				// not among them gets no Japanese text from this table.
				htCat.Add("Appearance", "外観");
				htCat.Add("Behavior", "動作");
				htCat.Add("Data", "データ");
				htCat.Add("Display", "表示");
				htCat.Add("Printing", "印刷");
				htCat.Add("Drag and Drop", "ドラッグ＆ドロップ");
                // The last five categories name groupings like SWF Detection and Plugin Version.
                // Keys are matched as whole strings, so "SWF Detection" must be looked up with its
                // space and capitals intact.
                htCat.Add("SWF Detection", "SWF 検出");
                htCat.Add("Flash Control", "Flash 制御");
                htCat.Add("Movie Control", "Movie 制御");
                htCat.Add("Alignment", "配置");
                htCat.Add("Plugin Version", "プラグイン バージョン");
	
				// The translation keeps the {0} placeholder but moves it to the front of the
				// sentence. Filling it with "C1Flash" gives "C1Flash のバージョン情報...", so the
				// placeholder must survive any change to either text.
				htGetStr.Add("About {0}...", "{0} のバージョン情報...");
				// The fixed product-name form needs its own entry, because text looked up as
				// "About C1Flash..." does not match the "About {0}..." key.
				htGetStr.Add("About C1Flash...", "C1Flash のバージョン情報...");
				htGetStr.Add("Design...", "デザイン...");
				htGetStr.Add("Transparent back ground color is not supported.", "透明の背景色はサポートしていません。");
				// The two size messages differ only in their upper bound, 2880 against 57600, so
				// they are separate keys. Each translation repeats the same numerals as its
				// English text.
				htGetStr.Add("Please use value between 1 and 2880 for Width and Height.", "Width および Height は、１から 2880 までの値で指定してください。");
				htGetStr.Add("Please use value between 1 and 57600 for Width and Height.", "Width および Height は、１から 57600 までの値で指定してください。");
                htGetStr.Add("The index value must be between 0 and 3.", "インデックス値は０から３までの値でなければなりません。");
				htGetStr.Add("Not a JPEG image.", "JPEG イメージではありません。");
				htGetStr.Add("Mask images must be monochrome.", "マスクイメージはモノクロでなければなりません。");
				htGetStr.Add("At most only one can be True among the parameters pie and chord.", "円とこのパラメータ内でのみ True を設定できます。");
				htGetStr.Add("Invalid number of Points", "Points の数が無効です。");
				htGetStr.Add("Value can not be less than zero.", "値を０より小さくすることはできません。");
				htGetStr.Add("Comparation on AddRemoveLog failed", "AddRemoveLog 上の比較に失敗しました。");
				htGetStr.Add("Ratio must be between 0 to 255", "比率は０から 255 までの値でなければなりません。");
				htGetStr.Add("No more gradient record could be added, limitation is 8.", "これ以上グラデーションレコードを追加することができません。限界は８です。");
				htGetStr.Add("Value that greater than 0 is valid.", "０より大きい値が有効です。");
				// FObject's Depth setter passes this exact English text to C1Localizer.GetString
				// when given a negative value, so the two strings must stay identical.
				htGetStr.Add("Depth can only be value greater than or equal to zero.", "深さは０以上の値でなければなりません。");
				// "Page Header" and "Page Footer" also appear in htHeaderFooter. Because they are
				// in different tables they do not collide, and both tables give the same Japanese
				// text for them.
				htGetStr.Add("Page Header", "ページヘッダ");
				htGetStr.Add("Page Footer", "ページフッタ");
				htGetStr.Add("http://www.veltenor.com", "http://www.distributor.example");
				htGetStr.Add("Do you want to replace the current button set?", "現在のボタンセットを置き換えますか？");
                // The button names put a space between the word and ボタン. The image captions a few
                // lines down quote these same values inside 「」, so renaming a button means editing
                // its image caption as well.
                htGetStr.Add("First Button", "先頭 ボタン");
				htGetStr.Add("Previous Button", "戻る ボタン");
				htGetStr.Add("Next Button", "次へ ボタン");
				htGetStr.Add("Last Button", "最後 ボタン");
                htGetStr.Add("Images for First Button", "「先頭 ボタン」のイメージ");
				htGetStr.Add("Images for Previous Button", "「戻る ボタン」のイメージ");
				htGetStr.Add("Images for Next Button", "「次へ ボタン」のイメージ");
				htGetStr.Add("Images for Last Button", "「最後 ボタン」のイメージ");
				// The bounds 10 and 100000 appear unchanged in the translation, so the message and
				// its Japanese form report the same range.
				htGetStr.Add("The valid value for Interval property is between 10 to 100000.", "Interval プロパティの有効値は 10 から 100000 までです。");
				htGetStr.Add("Value should between 0.00 and 1.00.", "値は 0.00 から 1.00 の間でなければなりません。");
				htGetStr.Add("Images need to be in the same size.", "イメージは同じサイズでなければなりません。");
				// htGetStr maps "First" and "Next" to 先頭 and 次へ, matching the button names above.
				// htSlideDesigner maps the same keys to 最初 and 進む, so the table the caller queries
				// decides which word is shown.
				htGetStr.Add("First", "先頭");
				htGetStr.Add("Back", "戻る");
				htGetStr.Add("Next", "次へ");
				htGetStr.Add("Last", "最後");

				// Each dialog gets its own Hashtable, so captions common to several forms, such as
				// "&OK" and "&Cancel", can be added again without a duplicate-key exception. These
				// tables become reachable only through htForms, once the Adds at the end run.
				Hashtable htHeaderFooter = new Hashtable();
				htHeaderFooter.Add("Header", "ヘッダ");
				htHeaderFooter.Add("Footer", "フッタ");
				// The key keeps the ampersand exactly as it appears in the control text. The
				// Japanese value keeps an ampersand before O inside the parentheses, so the marked
				// letter stays the same after translation.
				htHeaderFooter.Add("&OK", "OK(&O)");
				htHeaderFooter.Add("&Cancel", "キャンセル(&C)");
				htHeaderFooter.Add("Page Number", "ページ番号");
				htHeaderFooter.Add("Page Header", "ページヘッダ");
				htHeaderFooter.Add("Page Footer", "ページフッタ");
				htHeaderFooter.Add("Header & Footer", "ヘッダ＆フッタ");

				// The slide-size captions include their trailing colons in the key. Looking up
				// "Width" without the colon therefore finds nothing, while "Width:" gives "幅:".
				Hashtable htSlideSize = new Hashtable();
				htSlideSize.Add("Width:", "幅:");
				htSlideSize.Add("Height:", "高さ:");
                htSlideSize.Add("Slide Mode:", "スライドモード:");
                htSlideSize.Add("Delay:", "遅延:");
                htSlideSize.Add("Background Color:", "背景色:");
                // "Make Default" carries no colon, unlike the field labels above it, and matches
                // only without one.
                htSlideSize.Add("Make Default", "デフォルト設定");
				htSlideSize.Add("&OK", "OK(&O)");
				htSlideSize.Add("&Cancel", "キャンセル(&C)");
				htSlideSize.Add("Slide Size", "スライドのサイズ");

				// htSlideDesigner holds the designer window's menu, tab and option captions,
				// including its own versions of the navigation words.
				Hashtable htSlideDesigner = new Hashtable();
				htSlideDesigner.Add("Slide Size...", "スライドのサイズ...");
				// Both the doubled-ampersand and the single-ampersand spellings are keyed, so
				// either form passed by the caller gets ヘッダ＆フッタ. The version without the ellipsis
				// is a third, separate key.
				htSlideDesigner.Add("Header && Footer...", "ヘッダ＆フッタ...");
				htSlideDesigner.Add("Header & Footer...", "ヘッダ＆フッタ...");
				htSlideDesigner.Add("Header && Footer", "ヘッダ＆フッタ");
				htSlideDesigner.Add("Use Default", "デフォルトを使用");
				htSlideDesigner.Add("Properties", "プロパティ");
				htSlideDesigner.Add("Buttons", "ボタン");
				htSlideDesigner.Add("Preview", "プレビュー");
				htSlideDesigner.Add("Style List", "スタイルリスト");
				htSlideDesigner.Add("First", "最初");
				htSlideDesigner.Add("Back", "戻る");
                htSlideDesigner.Add("Next", "進む");
				htSlideDesigner.Add("Last", "最後");
				htSlideDesigner.Add("Options", "オプション");
				htSlideDesigner.Add("Size", "サイズ");
				htSlideDesigner.Add("View", "表示");
				htSlideDesigner.Add("Rulers", "ルーラー");
				htSlideDesigner.Add("Show Grid", "グリッド");
                htSlideDesigner.Add("Align", "配置");
				htSlideDesigner.Add("Left", "左揃え");
                // "Center" and "Middle" are distinct keys that share the value 中央揃え. Distinct keys
                // with equal values are allowed, and the horizontal and vertical choices then read
                // alike in Japanese.
                htSlideDesigner.Add("Center", "中央揃え");
				htSlideDesigner.Add("Right", "右揃え");
                htSlideDesigner.Add("Top", "上揃え");
                htSlideDesigner.Add("Middle", "中央揃え");
				htSlideDesigner.Add("Bottom", "下揃え");
				// "Replace Current Style" is a caption in this table. It is separate from the
				// htGetStr question about replacing the current button set, which is a different
				// key in a different table.
				htSlideDesigner.Add("Replace Current Style", "現在のスタイルを置き換える");
				htSlideDesigner.Add("&OK", "OK(&O)");
				htSlideDesigner.Add("&Cancel", "キャンセル(&C)");
				htSlideDesigner.Add("C1FlashSlide Designer", "C1Flash Slide デザイナ");
				htSlideDesigner.Add("Customize...", "カスタマイズ...");
				
				// This table holds the button-image dialog's captions. It is stored in htForms
				// under "CustomButtons", not under a name derived from its variable.
				Hashtable htSetButtonImages = new Hashtable();
				htSetButtonImages.Add("&OK", "OK(&O)");
				htSetButtonImages.Add("&Cancel", "キャンセル(&C)");
				htSetButtonImages.Add("Select a button category, specify at least the Normal Image for each category.", "ボタンのカテゴリを選択し、それぞれのイメージを指定してください。");
				htSetButtonImages.Add("Note: Each image should be in the same size.", "注記：各イメージは同じサイズで指定してください。");
                htSetButtonImages.Add("Category:", "カテゴリ：");
				// The three image-state captions become short Japanese labels that drop the word
				// Image. Lookups still use the full English keys "Normal Image", "Hover Image" and
				// "Down Image".
				htSetButtonImages.Add("Normal Image", "標準");
				htSetButtonImages.Add("Hover Image", "マウス通過");
				htSetButtonImages.Add("Down Image", "ボタン押下");
				htSetButtonImages.Add("Clear", "クリア");
				htSetButtonImages.Add("Customize Button Styles", "ボタンスタイルのカスタマイズ");

				// htForms values are Hashtables, so a reader must cast the indexer's result before
				// looking up a caption. For any locale not starting with "ja" these four keys are
				// never added, and the Hashtable indexer returns null for a missing key, so a
				// caller reading "HeaderFooter" must handle null.
				htForms.Add("HeaderFooter", htHeaderFooter);
				htForms.Add("SlideSize", htSlideSize);
				htForms.Add("SlideDesigner", htSlideDesigner);
				// These four Adds come last, after every nested table has been filled. A throw
				// from any earlier Add leaves htForms without these entries.
				htForms.Add("CustomButtons", htSetButtonImages);
			}

		}
	}
}
