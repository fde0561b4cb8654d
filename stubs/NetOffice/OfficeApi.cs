// Stand-in for NetOffice's Office API (NetOffice is not served here): only the members the add-in
// and the PowerPoint stand-in call.
namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface ICTPFactory
    {
        _CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow);
    }

    public interface _CustomTaskPane
    {
        object ContentControl { get; }
        int Width { get; set; }
        bool Visible { get; set; }
        Enums.MsoCTPDockPosition DockPosition { get; set; }
        Enums.MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
    }
}

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionRight = 2
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNoChange = 1
    }
}

namespace NetOffice.OfficeApi.Native
{
    public interface IRibbonUI
    {
        void Invalidate();
        void ActivateTab(string ControlID);
    }
}
