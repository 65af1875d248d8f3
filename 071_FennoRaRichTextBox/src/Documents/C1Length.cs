using System.ComponentModel;
using System.Globalization;
using System;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// 一个单位长度。
    /// </summary>
    [TypeConverter(typeof(C1LengthConverter))]
    public struct C1Length
    {
        private double _unitValue;
        private C1LengthUnitType _unitType;

        /// <summary>
        /// 表示自动确定的<see cref="C1Length"/>。
        /// </summary>
        public static readonly C1Length Auto = new C1Length(1.0, C1LengthUnitType.Auto);

        /// <summary>
        /// 创建<see cref="C1Length"/>结构的一个新实例。
        /// </summary>
        /// <param name="pixels">确定<see cref="C1Length"/>大小的一个像素值。</param>
        public C1Length(double pixels)
            : this(pixels, C1LengthUnitType.Pixel)
        {

        }

        /// <summary>
        /// 创建<see cref="C1Length"/>结构的一个新实例。
        /// </summary>
        /// <param name="value">指定长度的值。</param>
        /// <param name="type">指定长度的单位。</param>
        /// <exception cref="ArgumentException"><paramref name="value"/>为NaN；或<paramref name="value"/>是无穷大。</exception>
        public C1Length(double value, C1LengthUnitType type)
        {
            // NaN and infinity are rejected. Negative values are not checked, whatever the message
            // text says.
            if (Double.IsNaN(value) || Double.IsInfinity(value))
            {
                throw new ArgumentException("Invalid argument. Value must be positive and finite.", "value");
            }

            // Auto always stores 1.0, so all Auto lengths have the same value and compare as
            // equal.
            _unitValue = (type == C1LengthUnitType.Auto) ? 1.0d : value;
            _unitType = type;
        }

        /// <summary>
        /// 确定两个<see cref="C1Length"/>的实例是否相等。
        /// </summary>
        /// <param name="len1">表示<see cref="C1Length"/>结构的第一个实例。</param>
        /// <param name="len2">表示<see cref="C1Length"/>结构的第二个实例。</param>
        /// <returns><c>true</c>当两个长度相等；否则，<c>false</c>。</returns>
        public static bool operator ==(C1Length len1, C1Length len2)
        {
            // Lengths are equal only when their units match. For example, 50 pixels never equals
            // 50%, and any two Auto lengths are equal.
            return ((len1.UnitType == len2.UnitType) &&
                ((len1.UnitType == C1LengthUnitType.Auto) || len1.Value == len2.Value));
        }

        /// <summary>
        /// 确定两个<see cref="C1Length"/>的实例是否相等。
        /// </summary>
        /// <param name="len1">表示<see cref="C1Length"/>结构的第一个实例。</param>
        /// <param name="len2">表示<see cref="C1Length"/>结构的第二个实例。</param>
        /// <returns><c>true</c>当两个长度不相等；否则，<c>false</c>。</returns>
        public static bool operator !=(C1Length len1, C1Length len2)
        {
            return (!(len1 == len2));
        }

        /// <summary>
        /// 确定指定对象是否等于当前的实例。
        /// </summary>
        /// <param name="obj">与当前实例进行比较的对象。</param>
        /// <returns><c>true</c> 参数对象的类型与当前对象的类型相同，并且这两个对象具有相同单位类型和值；否则，<c>false</c>。</returns>
        public override bool Equals(object obj)
        {
            // Boxes and compares through ==, so Equals and the operator cannot disagree.
            return (obj is C1Length) && (C1Length)obj == this;
        }

        /// <summary>
        /// 获取一个当前实例的哈希函数。
        /// </summary>
        /// <returns>当前实例的哈希代码。</returns>
        public override int GetHashCode()
        {
            // The value is left out for Auto so that the hash agrees with ==.
            return _unitType.GetHashCode() + (_unitType == C1LengthUnitType.Auto ? 0 : _unitValue.GetHashCode());
        }

        /// <summary>
        /// 获取两个<see cref="C1Length"/>中的较小一个。
        /// </summary>
        /// <param name="len1">表示<see cref="C1Length"/>结构的第一个实例。</param>
        /// <param name="len2">表示<see cref="C1Length"/>结构的第二个实例。</param>
        /// <returns>比较结果。</returns>
        public static C1Length Min(C1Length len1, C1Length len2)
        {
            // 绝对单元格优先，否则自动单元格
            return ((len1.UnitType == C1LengthUnitType.Pixel) && (len2.UnitType == C1LengthUnitType.Pixel)) ?
                    new C1Length(Math.Min(len1.Value, len2.Value)) : ((len1.UnitType == C1LengthUnitType.Pixel) ? len1 : ((len2.UnitType == C1LengthUnitType.Pixel) ? len2 : Auto));
        }

        /// <summary>
        /// 获取两个<see cref="C1Length"/>中的较大一个。
        /// </summary>
        /// <param name="len1">表示<see cref="C1Length"/>结构的第一个实例。</param>
        /// <param name="len2">表示<see cref="C1Length"/>结构的第二个实例。</param>
        /// <returns>比较结果。</returns>
        public static C1Length Max(C1Length len1, C1Length len2)
        {
            // 绝对单元格优先，否则自动单元格
            return ((len1.UnitType == C1LengthUnitType.Pixel) && (len2.UnitType == C1LengthUnitType.Pixel)) ?
                    new C1Length(Math.Max(len1.Value, len2.Value)) : ((len1.UnitType == C1LengthUnitType.Pixel) ? len1 : ((len2.UnitType == C1LengthUnitType.Pixel) ? len2 : Auto));
        }

        /// <summary>
        /// 当前实例是否有一个绝对值或典型值。
        /// </summary>
        public bool IsAbsolute
        {
            get
            {
                return _unitType == C1LengthUnitType.Pixel;
            }
        }

        /// <summary>
        /// 获取一个值告诉当前实例长度是否自动识别长度。
        /// </summary>
        public bool IsAuto
        {
            get
            {
                return _unitType == C1LengthUnitType.Auto;
            }
        }

        /// <summary>
        /// 获取一个值，告诉当前实例长度是否相对父长度。
        /// </summary>
        /// <value>true，如果长度表示一个父长度的百分比；否则，false。</value>
        public bool IsPercent
        {
            get
            {
                return _unitType == C1LengthUnitType.Percent;
            }
        }

        /// <summary>
        /// 得到一个表示一个<see cref="C1Length"/>实例的值。
        /// </summary>
        public double Value
        {
            get
            {
                return _unitValue;
            }
        }

        /// <summary>
        /// 得到一个值，表示一个<see cref="C1Length"/>实例的<see cref="C1LengthUnitType"/> 。
        /// </summary>
        public C1LengthUnitType UnitType
        {
            get
            {
                return _unitType;
            }
        }

        /// <summary>
        /// 返回一个值，表示当前实例的字符串形式。
        /// </summary>
        /// <returns>一个字符串形式。</returns>
        public override string ToString()
        {
            switch (_unitType)
            {
                case C1LengthUnitType.Auto:
                    return "Auto";

                case C1LengthUnitType.Pixel:
                    {
                        // Uses the invariant culture so that the text parses back the same way on
                        // every locale.
                        return Convert.ToString(_unitValue, CultureInfo.InvariantCulture);
                    }
                case C1LengthUnitType.Percent:
                    {
                        return Convert.ToString(_unitValue, CultureInfo.InvariantCulture) + "%";
                    }
                // Unknown unit types give an empty string.
                default: return "";
            }
        }
    }


}
