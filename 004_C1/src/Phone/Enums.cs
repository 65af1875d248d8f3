using System;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Specifies where a line break is placed.
    /// </summary>
    public enum BreakLine : byte
    {
        /// <summary>
        /// No line break.
        /// </summary>
        None = 0,

        /// <summary>
        /// Line break after.
        /// </summary>
        After = 1,

        /// <summary>
        /// Line break before.
        /// </summary>
        Before = 2,

        /// <summary>
        /// Line break after and before.
        /// </summary>
        AfterAndBefore = 3,
    }

    /// <summary>
    /// Specifies the extrapolation method of a brush builder.
    /// </summary>
    public enum BrushBuilderExtrapolationMethod
    {
        /// <summary>
        /// Absolute extrapolation.
        /// </summary>
        Absolute = 0,
    }

    /// <summary>
    /// Direction of a drag gesture.
    /// </summary>
    internal enum C1DragDirection
    {
        /// <summary>
        /// Vertical is 0, so a field of this type left at its default value reads as Vertical, not
        /// None.
        /// </summary>
        Vertical = 0,
        /// <summary>
        /// The values are sequential, not bit flags, so Vertical and Horizontal cannot be combined.
        /// Diagonal is its own member.
        /// </summary>
        Horizontal = 1,
        Diagonal = 2,
        /// <summary>
        /// None is 3 rather than 0, so checking for no direction must compare against None
        /// explicitly.
        /// </summary>
        None = 3,
    }

    /// <summary>
    /// Specifies the behavior of a drag helper.
    /// </summary>
    public enum C1DragHelperMode
    {
        /// <summary>
        /// Translate along the X axis.
        /// </summary>
        TranslateX = 1,

        /// <summary>
        /// Translate along the Y axis.
        /// </summary>
        TranslateY = 2,

        /// <summary>
        /// Translate along both axes.
        /// </summary>
        TranslateXY = 3,

        /// <summary>
        /// Apply inertia.
        /// </summary>
        Inertia = 4,

        /// <summary>
        /// Translate on a rail along the X axis.
        /// </summary>
        TranslateRailX = 8,

        /// <summary>
        /// Translate on a rail along the Y axis.
        /// </summary>
        TranslateRailY = 16,

        /// <summary>
        /// Drag with the mouse (with a button pressed).
        /// </summary>
        MouseWithButtonPressed = 32,

        /// <summary>
        /// Drag with a finger.
        /// </summary>
        Touch = 64,

        /// <summary>
        /// Drag with a pen.
        /// </summary>
        Stylus = 128,

        /// <summary>
        /// Drag with touch manipulations.
        /// </summary>
        Manipulation = 256,

        /// <summary>
        /// Drag with a finger or the mouse.
        /// </summary>
        TouchOrMouse = Touch | MouseWithButtonPressed,

        // the names that earlier versions gave to the translation modes
        Both = TranslateXY,
        UIElement = TranslateXY,
        DragHorizontal = TranslateX,
        DragLeftRightEvents = TranslateX,
        DragUpDownEvents = TranslateY,
    }

    /// <summary>
    /// Specifies the display state of a list box item.
    /// </summary>
    public enum C1ListBoxItemState
    {
        /// <summary>
        /// Preview state.
        /// </summary>
        Preview = 0,

        /// <summary>
        /// Full state.
        /// </summary>
        Full = 1,
    }

    /// <summary>
    /// Specifies the type of a pointer device.
    /// </summary>
    public enum C1PointerDeviceType
    {
        /// <summary>
        /// Mouse device.
        /// </summary>
        Mouse = 0,

        /// <summary>
        /// Touch device.
        /// </summary>
        Touch = 1,

        /// <summary>
        /// Pen device.
        /// </summary>
        Pen = 2,

        /// <summary>
        /// The name that an earlier version gave to the mouse.
        /// </summary>
        Normal = Mouse,

        /// <summary>
        /// The name that the find and replace dialog gives to any pointer but touch.
        /// </summary>
        MouseOrOther = Mouse,
    }

    /// <summary>
    /// Specifies the selection mode.
    /// </summary>
    public enum C1SelectionMode
    {
        /// <summary>
        /// No selection.
        /// </summary>
        None = 0,

        /// <summary>
        /// Single item selection.
        /// </summary>
        Single = 1,

        /// <summary>
        /// Multiple item selection.
        /// </summary>
        Multiple = 2,

        /// <summary>
        /// Extended selection.
        /// </summary>
        Extended = 3,
    }

    /// <summary>
    /// Specifies the zoom unit type.
    /// </summary>
    public enum C1ZoomUnitType
    {
        /// <summary>
        /// Fixed unit.
        /// </summary>
        Fixed = 0,

        /// <summary>
        /// Fill the available space.
        /// </summary>
        Fill = 1,

        /// <summary>
        /// One item per unit.
        /// </summary>
        OneItem = 2,

        /// <summary>
        /// The name that the zoom editor gives to a fixed zoom in pixels.
        /// </summary>
        Pixel = Fixed,
    }

    /// <summary>
    /// Specifies the format of masked text.
    /// </summary>
    public enum MaskFormat
    {
        /// <summary>
        /// Include prompt characters.
        /// </summary>
        IncludePrompt = 0,

        /// <summary>
        /// Include literal characters.
        /// </summary>
        IncludeLiterals = 1,

        /// <summary>
        /// Include prompt and literal characters.
        /// </summary>
        IncludePromptAndLiterals = 2,

        /// <summary>
        /// Exclude prompt and literal characters.
        /// </summary>
        ExcludePromptAndLiterals = 3,

        /// <summary>
        /// The prompts without the literals (the name that the mask reads).
        /// </summary>
        ExcludeLiterals = IncludePrompt,
    }

    /// <summary>
    /// Specifies when range validation is applied.
    /// </summary>
    public enum RangeValidationMode
    {
        /// <summary>
        /// Always validate.
        /// </summary>
        Always = 0,

        /// <summary>
        /// Always validate and truncate.
        /// </summary>
        AlwaysTruncate = 1,

        /// <summary>
        /// Validate on lost focus.
        /// </summary>
        OnLostFocus = 2,

        /// <summary>
        /// The name that the color picker gives to validating each keystroke.
        /// </summary>
        PatternMask = Always,
    }

    /// <summary>
    /// Specifies when text is selected on focus.
    /// </summary>
    public enum SelectOnFocusCondition
    {
        /// <summary>
        /// Never select.
        /// </summary>
        Never = 0,

        /// <summary>
        /// Always select.
        /// </summary>
        Always = 1,

        /// <summary>
        /// Select on default selection.
        /// </summary>
        OnDefaultSelection = 2,

        /// <summary>
        /// The name that the hex color box gives to selecting on a default selection.
        /// </summary>
        WhenFocusedProgrammatically = OnDefaultSelection,
    }

    /// <summary>
    /// Specifies the validation state.
    /// </summary>
    public enum ValidationState
    {
        /// <summary>
        /// Value is valid.
        /// </summary>
        Valid = 0,

        /// <summary>
        /// Value is invalid and focused.
        /// </summary>
        InvalidFocused = 1,

        /// <summary>
        /// Value is invalid and unfocused.
        /// </summary>
        InvalidUnfocused = 2,
    }

    /// <summary>
    /// Specifies whether zoom is enabled.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// Zoom disabled.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Zoom enabled.
        /// </summary>
        Enabled = 1,
    }
}
