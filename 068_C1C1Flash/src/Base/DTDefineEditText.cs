/*
 * Stores every setting of an editable text field and writes them as a DefineEditText tag. The tag
 * holds the ID, the bounds and sixteen flag bits, then the font, color, max length and layout
 * blocks only when their flags are set. After those come the variable name and, if present, the
 * initial text. Each has-flag both sets its bit and decides whether its block is written, so a bit
 * and its block cannot disagree.
 */
namespace C1.C1Flash.Base
{
	internal class DTDefineEditText : DefTag
	{
		FRect _bounds;
		bool _autoSize;
		bool _hasFont ;
		bool _hasMaxLength;
		bool _hasTextColor;
		bool _readOnly;
		bool _password;
		bool _multiline;
		bool _wordWrap;
		bool _hasText;
		bool _html;
		bool _useOutlines;
		bool _border;
		bool _noSelect;
		bool _hasLayout;
		ushort _fontID;
		ushort _fontHeight;
		FColor _textColor;
		ushort _maxLength;
		byte _alignment;
		ushort _leftMargin;
		ushort _rightMargin;
		ushort _indent;
		ushort _leading;
		FString _variableName;
		FString _initialText;

		public DTDefineEditText(FRect bounds,bool autoSize,bool hasFont,
			bool hasMaxLength,bool hasTextColor,bool readOnly,
			bool password,bool multiline,bool wordWrap,bool hasText,bool html,
			bool useOutlines,bool border,bool noSelect,bool hasLayout,
			ushort fontID,ushort fontHeight,FColor textColor,ushort maxLength,
			byte alignment,ushort leftMargin,ushort rightMargin,ushort indent,
			ushort leading,FString variableName,FString initialText)
		{
			_bounds = bounds;
			_autoSize = autoSize;
			_hasFont = hasFont;
			_hasMaxLength = hasMaxLength;
			_hasTextColor = hasTextColor;
			_readOnly = readOnly;
			_password = password;
			_multiline = multiline;
			_wordWrap = wordWrap;
			_hasText = hasText;
			_html = html;
			_useOutlines = useOutlines;
			_border = border;
			_noSelect = noSelect;
			_hasLayout = hasLayout;
			_fontID = fontID;
			_fontHeight = fontHeight;
			_textColor = textColor;
			_maxLength = maxLength;
			_alignment = alignment;
			_leftMargin = leftMargin;
			_rightMargin = rightMargin;
			_indent = indent;
			_leading = leading;
			_variableName = variableName;
			_initialText = initialText;
		}

		public override void WriteToSWFStream(FSWFStream stream)
		{
			FSWFStream dataStream = new FSWFStream();

			//write id
			dataStream.WriteWord(ID);

			//write bound
			_bounds.WriteToSWFStream(dataStream);

			//write flags
			dataStream.WriteBits((uint)(_hasText?1:0),1);
			// The bits run from has-text down to has-font in the first byte. Their order is fixed
			// by the tag format and must not change.
			dataStream.WriteBits((uint)(_wordWrap?1:0),1);
			dataStream.WriteBits((uint)(_multiline?1:0),1);
			dataStream.WriteBits((uint)(_password?1:0),1);
			dataStream.WriteBits((uint)(_readOnly?1:0),1);
			dataStream.WriteBits((uint)(_hasTextColor?1:0),1);
			dataStream.WriteBits((uint)(_hasMaxLength?1:0),1);
			dataStream.WriteBits((uint)(_hasFont?1:0),1);
			// This bit and the one before html are always written as zero.
			dataStream.WriteBits(0,1);
			dataStream.WriteBits((uint)(_autoSize?1:0),1);
			dataStream.WriteBits((uint)(_hasLayout?1:0),1);
			dataStream.WriteBits((uint)(_noSelect?1:0),1);
			dataStream.WriteBits((uint)(_border?1:0),1);
			dataStream.WriteBits(0,1);
			dataStream.WriteBits((uint)(_html?1:0),1);
			dataStream.WriteBits((uint)(_useOutlines?1:0),1);
			
			//write font
			if(_hasFont)
			{
				dataStream.WriteWord(_fontID);
				dataStream.WriteWord(_fontHeight);
			}

			//write text color
			if(_hasTextColor)
			{
				// Sets AlphaOn on the stored color before writing it, so the text color always
				// carries alpha.
				_textColor.AlphaOn = true;
				_textColor.WriteToSWFStream(dataStream);
			}

			//write maxlength
			if(_hasMaxLength)
			{
				dataStream.WriteWord(_maxLength);
			}

			//write layout
			if(_hasLayout)
			{
				dataStream.WriteByte(_alignment);
				dataStream.WriteWord(_leftMargin);
				dataStream.WriteWord(_rightMargin);
				dataStream.WriteWord(_indent);
				dataStream.WriteWord(_leading);
			}

			//write variablename
			_variableName._nullend = true;
			// The variable name is written in every case and is null-terminated, so it must be
			// non-null even when no variable is wanted.
			_variableName.WriteToSWFStream(dataStream);

			//write initial text
			if(_hasText)
			{
				// The initial text is null-terminated and written with wide codes. It is touched
				// only when _hasText is set, so it may be null otherwise.
				_initialText._nullend = true;
				_initialText._wideCode = true;
				_initialText.WriteToSWFStream(dataStream);
			}

			stream.AppendTag(SWFTags.DefineEditText,dataStream.Size,dataStream);
		}
	}
}
