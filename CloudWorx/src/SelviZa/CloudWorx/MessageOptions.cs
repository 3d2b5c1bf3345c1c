namespace SelviZa.CloudWorx;

/// <summary>
/// Icon, button, log and default-button values sit in separate bit ranges, so one of each is
/// combined with | into a single options word.
/// </summary>
public static class MessageOptions
{
    
    // Summary:
    //     Specifies the icon(s) that should be displayed in a Message dialog.
    public const int ICON_x = 0x010;

    /// <summary>
    /// ICON_v (0x030) equals ICON_x | ICON_q, so icon values are not independent bits and only one
    /// icon value is chosen.
    /// </summary>
    public const int ICON_i = 0x040;

    public const int ICON_q = 0x020;

    public const int ICON_v = 0x030;

    /// <summary>
    /// Button values 0x0 to 0x6 are a count rather than flags, so only one button set can go into
    /// an options word.
    /// </summary>
    public const int BTN_O = 0x0;

    public const int BTN_OC   = 0x1;

    public const int BTN_ARI  = 0x2;

    public const int BTN_YNC  = 0x3;

    public const int BTN_YN   = 0x4;

    public const int BTN_RC   = 0x5;

    public const int BTN_CTC  = 0x6;

    // Summary:
    //     Specifies a log file should be written for this message
    //
    // Remarks:
    //     Use this value to allow a log file to be created for this message. Add this value
    //     (using the C++ bitwise OR operator, or |) if, in addition to displaying this message
    //     in the user interface, you would like the message written to a log file. (if the
    //     value is not present, then a message will only be displayed in the UI). The value
    //     may be added to the specific button and icon selections.
    public const int REPORTLGS = 0x1000000;

    // Summary:
    //     Specifies the default button if multiple buttons display on the dialog.
    public const int DEFBUTTON_L  = 0x0;

    public const int DEFBUTTON_F  = 0x10000000;

    public const int DEFBUTTON_M  = 0x20000000;
}
