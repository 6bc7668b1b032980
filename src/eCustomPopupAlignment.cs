/// <summary>Specifies the alignment of the message text and buttons. </summary>
public enum eCustomPopupAlignment
{
    /// <summary>The popup is aligned with the bottom left corner of the toast viewport.</summary>
    BOTTOM_LEFT,
    /// <summary>The popup is center aligned horizontally and aligned with the bottom of the toast viewport.</summary>
    BOTTOM_CENTER,
    /// <summary>The popup is aligned with the bottom right corner of the toast viewport.</summary>
    BOTTOM_RIGHT
}
