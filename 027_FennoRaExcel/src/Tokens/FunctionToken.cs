using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

#if PHONE
namespace C1.Phone.Excel.Tokens
#else
namespace FennoRa.Excel.Tokens
#endif
{
    /// <summary>
    /// A function call. A function with a fixed number of arguments is written as Func (its index
    /// only), the others as FuncVar (argument count and index).
    /// </summary>
    internal abstract class FunctionToken : OperationToken
    {
        #region ** fields
        FuncItemType _index;
        #endregion

        #region ** ctor
        protected FunctionToken(C1XLBook book, string name)
            : base(book)
        {
            _index = LookupIndex(name);
        }
        #endregion

        #region ** object model
        public FuncItem Item
        {
            get { return GetItem(_index); }
        }
        public string Name
        {
            get { return Item.Name; }
        }
        /// <summary>
        /// IF, which an optimized IF attribute carries.
        /// </summary>
        public bool IsSpecial
        {
            get { return _index == FuncItemType.SPECIAL; }
        }
        /// <summary>
        /// A function the table does not hold; its name is its first operand.
        /// </summary>
        public bool IsExternal
        {
            get { return _index == FuncItemType.EXTERNAL; }
        }
        public bool IsIndirect
        {
            get { return _index == FuncItemType.INDIRECT; }
        }
        public bool IsOffset
        {
            get { return _index == FuncItemType.OFFSET; }
        }
        #endregion

        #region ** overrides
        protected override ParamClassType DefaultParamClass
        {
            get { return Item.ReturnClass; }
        }
        public override string ToFormula(string[] operands)
        {
            var sb = new StringBuilder();
            int first = 0;
            if (IsExternal && operands.Length > 0)
            {
                sb.Append(operands[0]);
                first = 1;
            }
            else
            {
                sb.Append(Name);
            }
            sb.Append('(');
            for (int i = first; i < operands.Length; i++)
            {
                if (i > first) sb.Append(',');
                sb.Append(operands[i]);
            }
            return sb.Append(')').ToString();
        }
        public override string ToString()
        {
            return Name;
        }
        protected void ReadIndex(int index)
        {
            _index = (FuncItemType)(index & 0x7FFF);
        }
        protected int Index
        {
            get { return (int)_index; }
        }
        #endregion

        #region ** function table
        static Dictionary<FuncItemType, FuncItem> _items;
        static Dictionary<string, FuncItemType> _names;

        /// <summary>
        /// The index of the function with this name; "IF" is the SPECIAL entry, and names are also
        /// found without their dots. UNKNOWN for a name the table does not hold.
        /// </summary>
        public static FuncItemType LookupIndex(string name)
        {
            Init();
            FuncItemType index;
            if (name != null && _names.TryGetValue(name.ToUpperInvariant(), out index))
                return index;
            return FuncItemType.UNKNOWN;
        }
        public static FuncItem GetItem(FuncItemType index)
        {
            Init();
            FuncItem item;
            if (_items.TryGetValue(index, out item))
                return item;
            return new FuncItem(index, index.ToString(), 0, 30, 'V', "V");
        }
        static void Init()
        {
            if (_items != null) return;
            var items = new Dictionary<FuncItemType, FuncItem>();
            var names = new Dictionary<string, FuncItemType>();
            foreach (string line in FuncItem.Table.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = line.Trim().Split(' ');
                var index = (FuncItemType)int.Parse(f[0]);
                var item = new FuncItem(index, f[1], int.Parse(f[2]), int.Parse(f[3]), f[4][0], f[5]);
                items[index] = item;
                names[item.Name] = index;
                names[item.Name.Replace(".", string.Empty)] = index;
                names[index.ToString()] = index;
            }
            _names = names;
            _items = items;
        }
        #endregion
    }

    /// <summary>
    /// A function with a fixed number of arguments: identifier and function index.
    /// </summary>
    internal class FunctionFixedToken : FunctionToken
    {
        public FunctionFixedToken(C1XLBook book)
            : base(book, null)
        {
        }
        public FunctionFixedToken(C1XLBook book, string name)
            : base(book, name)
        {
        }
        public override TokenType Identifier
        {
            get { return TokenType.Func; }
        }
        public override int Length
        {
            get { return 3; }
        }
        public override int OperandCount
        {
            get { return Item.ArgumentCount; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            ReadIndex(br.ReadUInt16());
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((ushort)Index);
        }
    }

    /// <summary>
    /// A function with a variable number of arguments: identifier, argument count, function
    /// index.
    /// </summary>
    internal class FunctionVariableToken : FunctionToken
    {
        int _count;

        public FunctionVariableToken(C1XLBook book)
            : base(book, null)
        {
        }
        public FunctionVariableToken(C1XLBook book, string name, int count)
            : base(book, name)
        {
            _count = count;
        }
        public override TokenType Identifier
        {
            get { return TokenType.FuncVar; }
        }
        public override int Length
        {
            get { return 4; }
        }
        public override int OperandCount
        {
            get { return _count; }
        }
        public override void Read(BinaryReader br)
        {
            base.Read(br);
            _count = br.ReadByte() & 0x7F;
            ReadIndex(br.ReadUInt16());
        }
        public override void Write(BinaryWriter bw)
        {
            base.Write(bw);
            bw.Write((byte)_count);
            bw.Write((ushort)Index);
        }
    }

    /// <summary>
    /// One entry of the function table: name, argument counts and operand classes.
    /// </summary>
    internal class FuncItem
    {
        internal FuncItem(FuncItemType index, string name, int minArgs, int maxArgs, char returnClass, string paramClasses)
        {
            Index = index;
            Name = name;
            ArgumentCount = minArgs;
            MaxArgumentCount = maxArgs;
            ReturnClass = ToClass(returnClass);
            if (paramClasses != "-")
            {
                // one class per argument up to the most arguments; the last is repeated when the
                // list is shorter
                int count = Math.Max(paramClasses.Length, maxArgs);
                ParamClasses = new ParamClassType[count];
                for (int i = 0; i < count; i++)
                    ParamClasses[i] = ToClass(paramClasses[Math.Min(i, paramClasses.Length - 1)]);
            }
        }
        public FuncItemType Index { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// The number of arguments a fixed function takes, the least number for the others.
        /// </summary>
        public int ArgumentCount { get; private set; }
        public int MaxArgumentCount { get; private set; }
        public bool Fixed
        {
            get { return ArgumentCount == MaxArgumentCount; }
        }
        public ParamClassType ReturnClass { get; private set; }
        /// <summary>
        /// The operand class each argument wants; null for a function without arguments.
        /// </summary>
        public ParamClassType[] ParamClasses { get; private set; }

        static ParamClassType ToClass(char c)
        {
            switch (c)
            {
                case 'R': return ParamClassType.Ref;
                case 'A': return ParamClassType.Array;
                default: return ParamClassType.Value;
            }
        }

        /// <summary>
        /// index, name, least and most arguments, class of the result (R reference, V value,
        /// A array) and of the arguments ('-' for none).
        /// </summary>
        internal const string Table = @"
0 COUNT 0 30 V R
1 IF 2 3 R VR
2 ISNA 1 1 V V
3 ISERROR 1 1 V V
4 SUM 0 30 V R
5 AVERAGE 1 30 V R
6 MIN 1 30 V R
7 MAX 1 30 V R
8 ROW 0 1 V R
9 COLUMN 0 1 V R
10 NA 0 0 V -
11 NPV 2 30 V VR
12 STDEV 1 30 V R
13 DOLLAR 1 2 V V
14 FIXED 1 3 V V
15 SIN 1 1 V V
16 COS 1 1 V V
17 TAN 1 1 V V
18 ATAN 1 1 V V
19 PI 0 0 V -
20 SQRT 1 1 V V
21 EXP 1 1 V V
22 LN 1 1 V V
23 LOG10 1 1 V V
24 ABS 1 1 V V
25 INT 1 1 V V
26 SIGN 1 1 V V
27 ROUND 2 2 V V
28 LOOKUP 2 3 V VR
29 INDEX 2 4 R RV
30 REPT 2 2 V V
31 MID 3 3 V V
32 LEN 1 1 V V
33 VALUE 1 1 V V
34 TRUE 0 0 V -
35 FALSE 0 0 V -
36 AND 1 30 V R
37 OR 1 30 V R
38 NOT 1 1 V V
39 MOD 2 2 V V
40 DCOUNT 3 3 V R
41 DSUM 3 3 V R
42 DAVERAGE 3 3 V R
43 DMIN 3 3 V R
44 DMAX 3 3 V R
45 DSTDEV 3 3 V R
46 VAR 1 30 V R
47 DVAR 3 3 V R
48 TEXT 2 2 V V
49 LINEST 1 4 A RRV
50 TREND 1 4 A RRRV
51 LOGEST 1 4 A RRV
52 GROWTH 1 4 A RRRV
53 GOTO 1 1 V R
54 HALT 0 1 V V
56 PV 3 5 V V
57 FV 3 5 V V
58 NPER 3 5 V V
59 PMT 3 5 V V
60 RATE 3 6 V V
61 MIRR 3 3 V RV
62 IRR 1 2 V RV
63 RAND 0 0 V -
64 MATCH 2 3 V VR
65 DATE 3 3 V V
66 TIME 3 3 V V
67 DAY 1 1 V V
68 MONTH 1 1 V V
69 YEAR 1 1 V V
70 WEEKDAY 1 2 V V
71 HOUR 1 1 V V
72 MINUTE 1 1 V V
73 SECOND 1 1 V V
74 NOW 0 0 V -
75 AREAS 1 1 V R
76 ROWS 1 1 V R
77 COLUMNS 1 1 V R
78 OFFSET 3 5 R RV
79 ABSREF 2 2 R VR
80 RELREF 2 2 R R
81 ARGUMENT 0 3 V V
82 SEARCH 2 3 V V
83 TRANSPOSE 1 1 A A
84 ERROR 0 2 V V
85 STEP 0 0 V -
86 TYPE 1 1 V V
87 ECHO 0 1 V V
88 SET.NAME 1 2 V V
89 CALLER 0 0 R -
90 DEREF 1 1 V R
91 WINDOWS 0 2 V V
92 SERIES 4 5 V R
93 DOCUMENTS 0 2 V V
94 ACTIVE.CELL 0 0 R -
95 SELECTION 0 0 R -
96 RESULT 0 1 V V
97 ATAN2 2 2 V V
98 ASIN 1 1 V V
99 ACOS 1 1 V V
100 CHOOSE 2 30 R VR
101 HLOOKUP 3 4 V VRRV
102 VLOOKUP 3 4 V VRRV
103 LINKS 0 2 V V
104 INPUT 1 7 V V
105 ISREF 1 1 V R
106 GET.FORMULA 1 1 V R
107 GET.NAME 1 2 V V
108 SET.VALUE 2 2 V RV
109 LOG 1 2 V V
110 EXEC 1 4 V V
111 CHAR 1 1 V V
112 LOWER 1 1 V V
113 UPPER 1 1 V V
114 PROPER 1 1 V V
115 LEFT 1 2 V V
116 RIGHT 1 2 V V
117 EXACT 2 2 V V
118 TRIM 1 1 V V
119 REPLACE 4 4 V V
120 SUBSTITUTE 3 4 V V
121 CODE 1 1 V V
122 NAMES 0 3 V V
123 DIRECTORY 0 1 V V
124 FIND 2 3 V V
125 CELL 1 2 V VR
126 ISERR 1 1 V V
127 ISTEXT 1 1 V V
128 ISNUMBER 1 1 V V
129 ISBLANK 1 1 V V
130 T 1 1 V R
131 N 1 1 V R
132 FOPEN 1 2 V V
133 FCLOSE 1 1 V V
134 FSIZE 1 1 V V
135 FREADLN 1 1 V V
136 FREAD 2 2 V V
137 FWRITELN 2 2 V V
138 FWRITE 2 2 V V
139 FPOS 1 2 V V
140 DATEVALUE 1 1 V V
141 TIMEVALUE 1 1 V V
142 SLN 3 3 V V
143 SYD 4 4 V V
144 DDB 4 5 V V
145 GET.DEF 1 3 V V
146 REFTEXT 1 2 V RV
147 TEXTREF 1 2 R V
148 INDIRECT 1 2 R V
149 REGISTER 1 30 V V
150 CALL 1 30 V V
151 ADD.BAR 0 1 V V
152 ADD.MENU 2 4 V V
153 ADD.COMMAND 3 5 V V
154 ENABLE.COMMAND 4 5 V V
155 CHECK.COMMAND 4 5 V V
156 RENAME.COMMAND 4 5 V V
157 SHOW.BAR 0 1 V V
158 DELETE.MENU 2 3 V V
159 DELETE.COMMAND 3 4 V V
160 GET.CHART.ITEM 1 3 V V
161 DIALOG.BOX 1 1 V V
162 CLEAN 1 1 V V
163 MDETERM 1 1 V A
164 MINVERSE 1 1 A A
165 MMULT 2 2 A A
166 FILES 0 2 V V
167 IPMT 4 6 V V
168 PPMT 4 6 V V
169 COUNTA 0 30 V R
170 CANCEL.KEY 0 2 V V
175 INITIATE 2 2 V V
176 REQUEST 2 2 V V
177 POKE 3 3 V V
178 EXECUTE 2 2 V V
179 TERMINATE 1 1 V V
180 RESTART 0 1 V V
181 HELP 0 1 V V
182 GET.BAR 0 4 V V
183 PRODUCT 0 30 V R
184 FACT 1 1 V V
185 GET.CELL 1 2 V VR
186 GET.WORKSPACE 1 1 V V
187 GET.WINDOW 1 2 V V
188 GET.DOCUMENT 1 2 V V
189 DPRODUCT 3 3 V R
190 ISNONTEXT 1 1 V V
191 GET.NOTE 0 3 V V
192 NOTE 0 4 V V
193 STDEVP 1 30 V R
194 VARP 1 30 V R
195 DSTDEVP 3 3 V R
196 DVARP 3 3 V R
197 TRUNC 1 2 V V
198 ISLOGICAL 1 1 V V
199 DCOUNTA 3 3 V R
200 DELETE.BAR 1 1 V V
201 UNREGISTER 1 1 V V
204 USDOLLAR 1 2 V V
205 FINDB 2 3 V V
206 SEARCHB 2 3 V V
207 REPLACEB 4 4 V V
208 LEFTB 1 2 V V
209 RIGHTB 1 2 V V
210 MIDB 3 3 V V
211 LENB 1 1 V V
212 ROUNDUP 2 2 V V
213 ROUNDDOWN 2 2 V V
214 ASC 1 1 V V
215 DBCS 1 1 V V
216 RANK 2 3 V VRV
219 ADDRESS 2 5 V V
220 DAYS360 2 3 V V
221 TODAY 0 0 V -
222 VDB 5 7 V V
227 MEDIAN 1 30 V R
228 SUMPRODUCT 1 30 V A
229 SINH 1 1 V V
230 COSH 1 1 V V
231 TANH 1 1 V V
232 ASINH 1 1 V V
233 ACOSH 1 1 V V
234 ATANH 1 1 V V
235 DGET 3 3 V R
236 CREATE.OBJECT 2 11 V V
237 VOLATILE 0 1 V V
238 LAST.ERROR 0 0 V -
239 CUSTOM.UNDO 0 2 V V
240 CUSTOM.REPEAT 0 3 V V
241 FORMULA.CONVERT 2 5 V V
242 GET.LINK.INFO 2 4 V V
243 TEXT.BOX 1 4 V V
244 INFO 1 1 V V
245 GROUP 0 0 V -
246 GET.OBJECT 1 5 V V
247 DB 4 5 V V
248 PAUSE 0 1 V V
250 RESUME 0 1 V V
251 FREQUENCY 2 2 A R
252 ADD.TOOLBAR 0 4 V V
253 DELETE.TOOLBAR 1 2 V V
255 EXTERNAL 1 30 V R
256 RESET.TOOLBAR 1 1 V V
257 EVALUATE 1 1 V V
258 GET.TOOLBAR 1 2 V V
259 GET.TOOL 1 3 V V
260 SPELLING.CHECK 1 3 V V
261 ERROR.TYPE 1 1 V V
262 APP.TITLE 0 1 V V
263 WINDOW.TITLE 0 1 V V
264 SAVE.TOOLBAR 0 2 V V
265 ENABLE.TOOL 3 3 V V
266 PRESS.TOOL 3 3 V V
267 REGISTER.ID 2 3 V V
268 GET.WORKBOOK 1 2 V V
269 AVEDEV 1 30 V R
270 BETADIST 3 5 V V
271 GAMMALN 1 1 V V
272 BETAINV 3 5 V V
273 BINOMDIST 4 4 V V
274 CHIDIST 2 2 V V
275 CHIINV 2 2 V V
276 COMBIN 2 2 V V
277 CONFIDENCE 3 3 V V
278 CRITBINOM 3 3 V V
279 EVEN 1 1 V V
280 EXPONDIST 3 3 V V
281 FDIST 3 3 V V
282 FINV 3 3 V V
283 FISHER 1 1 V V
284 FISHERINV 1 1 V V
285 FLOOR 2 2 V V
286 GAMMADIST 4 4 V V
287 GAMMAINV 3 3 V V
288 CEILING 2 2 V V
289 HYPGEOMDIST 4 4 V V
290 LOGNORMDIST 3 3 V V
291 LOGINV 3 3 V V
292 NEGBINOMDIST 3 3 V V
293 NORMDIST 4 4 V V
294 NORMSDIST 1 1 V V
295 NORMINV 3 3 V V
296 NORMSINV 1 1 V V
297 STANDARDIZE 3 3 V V
298 ODD 1 1 V V
299 PERMUT 2 2 V V
300 POISSON 3 3 V V
301 TDIST 3 3 V V
302 WEIBULL 4 4 V V
303 SUMXMY2 2 2 V A
304 SUMX2MY2 2 2 V A
305 SUMX2PY2 2 2 V A
306 CHITEST 2 2 V A
307 CORREL 2 2 V A
308 COVAR 2 2 V A
309 FORECAST 3 3 V VA
310 FTEST 2 2 V A
311 INTERCEPT 2 2 V A
312 PEARSON 2 2 V A
313 RSQ 2 2 V A
314 STEYX 2 2 V A
315 SLOPE 2 2 V A
316 TTEST 4 4 V AAV
317 PROB 3 4 V AAV
318 DEVSQ 1 30 V R
319 GEOMEAN 1 30 V R
320 HARMEAN 1 30 V R
321 SUMSQ 0 30 V R
322 KURT 1 30 V R
323 SKEW 1 30 V R
324 ZTEST 2 3 V RV
325 LARGE 2 2 V RV
326 SMALL 2 2 V RV
327 QUARTILE 2 2 V RV
328 PERCENTILE 2 2 V RV
329 PERCENTRANK 2 3 V RV
330 MODE 1 30 V A
331 TRIMMEAN 2 2 V RV
332 TINV 2 2 V V
334 MOVIE.COMMAND 3 4 V V
335 GET.MOVIE 2 2 V V
336 CONCATENATE 0 30 V V
337 POWER 2 2 V V
338 PIVOT.ADD.DATA 2 9 V V
339 GET.PIVOT.TABLE 1 2 V V
340 GET.PIVOT.FIELD 1 3 V V
341 GET.PIVOT.ITEM 1 4 V V
342 RADIANS 1 1 V V
343 DEGREES 1 1 V V
344 SUBTOTAL 2 30 V VR
345 SUMIF 2 3 V RVR
346 COUNTIF 2 2 V RV
347 COUNTBLANK 1 1 V R
348 SCENARIO.GET 1 2 V V
349 OPTIONS.LISTS.GET 1 1 V V
350 ISPMT 4 4 V V
351 DATEDIF 3 3 V V
352 DATESTRING 1 1 V V
353 NUMBERSTRING 2 2 V V
354 ROMAN 1 2 V V
355 OPEN.DIALOG 0 4 V V
356 SAVE.DIALOG 0 5 V V
357 VIEW.GET 1 2 V V
358 GETPIVOTDATA 2 30 V VRV
359 HYPERLINK 1 2 V V
360 PHONETIC 1 1 V R
361 AVERAGEA 1 30 V R
362 MAXA 1 30 V R
363 MINA 1 30 V R
364 STDEVPA 1 30 V R
365 VARPA 1 30 V R
366 STDEVA 1 30 V R
367 VARA 1 30 V R
9001 IFERROR 2 2 V V
9002 AVERAGEIF 2 3 V RVR
9003 AVERAGEIFS 3 255 V RRV
9004 SUMIFS 3 255 V RRV
9005 COUNTIFS 2 255 V RV
";
    }
}
