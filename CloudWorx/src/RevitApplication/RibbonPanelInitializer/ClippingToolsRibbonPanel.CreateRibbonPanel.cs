/*
 * Builds the clipping panel in a fixed order. The panel comes first, then five pulldowns, each
 * filled with push buttons right after it is added, and last two button data objects put into one
 * stacked column. Revit shows panel items and pulldown entries in the order they are added, so
 * moving a call moves its button. Every visible text and tooltip is read from ResManager, while
 * the first string of each call is a fixed English name that stays the same in every language. The
 * method keeps no state and reads only _inputData.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of clipping tools: one pulldown each for limit box, fence, slice, section and
/// QuickSlice, then the clipping manager and reset stacked.
/// </summary>
internal partial class ClippingToolsRibbonPanel
{
    /// <summary>
    /// Every call creates a new panel and new buttons, so this belongs to the single ribbon setup
    /// at start-up.
    /// </summary>
    public override void CreateRibbonPanel()
    {
        // The panel title is a resource string and the tab name comes from _inputData. Revit's
        // CreateRibbonPanel with a tab name expects that tab to exist already.
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Clipping ) );

        // AddItem returns a general RibbonItem, and the as cast turns it back into the
        // PulldownButton so entries can be added to it. Pulldown data gets the same resource
        // string as text and tooltip, plus an image name, but no command type, so the pulldown
        // itself only opens its list.
        PulldownButton limitBoxButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Limit Box",
            ResManager.GetString( Resources.ButtonItem_Text_LimitBox ),
            ResManager.GetString( Resources.ButtonItem_Text_LimitBox ),
            "LimitBox" ) ) as PulldownButton;

        // Each entry follows one pattern: fixed name, resource text, resource tooltip, image name,
        // group word and the command type the button runs. A new limit box tool needs only one
        // more call of this shape.
        limitBoxButton.AddPushButton( CreatePushButtonData(
            "Limit Box 3 Points",
            ResManager.GetString( Resources.MenuItem_Text_LimitBox3Point ),
            ResManager.GetString( Resources.MenuItem_ToolTip_LimitBox3Point ),
            "LimitBox3Point", "limitbox", typeof( LimitBox3PClipping ) ) );

        // The button name, resource keys and image name all say LimitBoxLevels, but the command
        // type is LimitBox2PLevelClipping, so a search for one name will not find the other.
        limitBoxButton.AddPushButton( CreatePushButtonData(
            "Limit Box Levels",
            ResManager.GetString( Resources.MenuItem_Text_LimitBoxLevels ),
            ResManager.GetString( Resources.MenuItem_ToolTip_LimitBoxLevels ),
            "LimitBoxLevels", "limitbox", typeof( LimitBox2PLevelClipping ) ) );

        // Picked as the three-point limit box is, so it shows that icon.
        limitBoxButton.AddPushButton( CreatePushButtonData(
            "Section Box 3 Points",
            ResManager.GetString( Resources.MenuItem_Text_SectionBox3Points ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SectionBox3Points ),
            "LimitBox3Point", "sectionbox", typeof( SectionBox3Points ) ) );

        // The fence pulldown holds three shapes, box, polygon and circle. Each has its own image,
        // and all share the group word fence.
        PulldownButton fenceButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Fence",
            ResManager.GetString( Resources.ButtonItem_Text_Fence ),
            ResManager.GetString( Resources.ButtonItem_Text_Fence ),
            "Fence" ) ) as PulldownButton;

        fenceButton.AddPushButton( CreatePushButtonData(
            "Box Fence",
            ResManager.GetString( Resources.MenuItem_Text_BoxFence ),
            ResManager.GetString( Resources.MenuItem_ToolTip_BoxFence ),
            "BoxFence", "fence", typeof( FenceBoxClipping ) ) );

        // The polygon entry runs FencePolygonClipping and sits between the box and circle entries
        // because of the order of the calls.
        fenceButton.AddPushButton( CreatePushButtonData(
            "Polygonal Fence",
            ResManager.GetString( Resources.MenuItem_Text_PolygonalFence ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PolygonalFence ),
            "PolygonalFence", "fence", typeof( FencePolygonClipping ) ) );

        fenceButton.AddPushButton( CreatePushButtonData(
            "Circular Fence",
            ResManager.GetString( Resources.MenuItem_Text_CircularFence ),
            ResManager.GetString( Resources.MenuItem_ToolTip_CircularFence ),
            "CircularFence", "fence", typeof( FenceCircleClipping ) ) );

        // The slice pulldown lists three world-axis slices, then two view-based slices, then the
        // two move entries, in the order of the calls below.
        PulldownButton sliceButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Slice",
            ResManager.GetString( Resources.ButtonItem_Text_Slice ),
            ResManager.GetString( Resources.ButtonItem_Text_Slice ),
            "Slice" ) ) as PulldownButton;

        // The axis slices use the plain axis resources XAxis, YAxis and ZAxis. The section entries
        // further down use signed keys such as PXAxis and NXAxis instead.
        sliceButton.AddPushButton( CreatePushButtonData(
            "Slice X Axis",
            ResManager.GetString( Resources.MenuItem_Text_XAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_XAxis ),
            "SliceX", "slice", typeof( DefineSliceX ) ) );

        sliceButton.AddPushButton( CreatePushButtonData(
            "Slice Y Axis",
            ResManager.GetString( Resources.MenuItem_Text_YAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_YAxis ),
            "SliceY", "slice", typeof( DefineSliceY ) ) );

        sliceButton.AddPushButton( CreatePushButtonData(
            "Slice Z Axis",
            ResManager.GetString( Resources.MenuItem_Text_ZAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ZAxis ),
            "SliceZ", "slice", typeof( DefineSliceZ ) ) );

        // The view-based slices use the keys ViewX and ViewY and run DefineSliceViewX and
        // DefineSliceViewY. These keys differ from the section's ViewRight and ViewLeft keys.
        sliceButton.AddPushButton( CreatePushButtonData(
            "Slice View X",
            ResManager.GetString( Resources.MenuItem_Text_ViewX ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewX ),
            "SliceViewX", "slice", typeof( DefineSliceViewX ) ) );

        sliceButton.AddPushButton( CreatePushButtonData(
            "Slice View Y",
            ResManager.GetString( Resources.MenuItem_Text_ViewY ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewY ),
            "SliceViewY", "slice", typeof( DefineSliceViewY ) ) );

        // The forward and backward entries keep the group word slice and have images of their own,
        // MoveSliceForward and MoveSliceBackward.
        sliceButton.AddPushButton( CreatePushButtonData(
            "Move Slice Forward",
            ResManager.GetString( Resources.MenuItem_Text_MoveSliceForward ),
            ResManager.GetString( Resources.MenuItem_ToolTip_MoveSliceForward ),
            "MoveSliceForward", "slice", typeof( MoveSliceForward ) ) );

        sliceButton.AddPushButton( CreatePushButtonData(
            "Move Slice Backward",
            ResManager.GetString( Resources.MenuItem_Text_MoveSliceBackward ),
            ResManager.GetString( Resources.MenuItem_ToolTip_MoveSliceBackward ),
            "MoveSliceBackward", "slice", typeof( MoveSliceBackward ) ) );

        // The section pulldown holds six signed world-axis entries first, then four entries
        // relative to the view.
        PulldownButton sectionButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Section View",
            ResManager.GetString( Resources.ButtonItem_Text_SectionView ),
            ResManager.GetString( Resources.ButtonItem_Text_SectionView ),
            "SectionView" ) ) as PulldownButton;

        // The plus and minus entries of one axis differ only in resource keys, image name and
        // command type, for example SectionXP with DefineSectionXP against SectionXN with
        // DefineSectionXN.
        sectionButton.AddPushButton( CreatePushButtonData(
            "Section +X Axis",
            ResManager.GetString( Resources.MenuItem_Text_PXAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PXAxis ),
            "SectionXP", "section", typeof( DefineSectionXP ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section -X Axis",
            ResManager.GetString( Resources.MenuItem_Text_NXAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_NXAxis ),
            "SectionXN", "section", typeof( DefineSectionXN ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section +Y Axis",
            ResManager.GetString( Resources.MenuItem_Text_PYAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PYAxis ),
            "SectionYP", "section", typeof( DefineSectionYP ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section -Y Axis",
            ResManager.GetString( Resources.MenuItem_Text_NYAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_NYAxis ),
            "SectionYN", "section", typeof( DefineSectionYN ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section +Z Axis",
            ResManager.GetString( Resources.MenuItem_Text_PZAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PZAxis ),
            "SectionZP", "section", typeof( DefineSectionZP ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section -Z Axis",
            ResManager.GetString( Resources.MenuItem_Text_NZAxis ),
            ResManager.GetString( Resources.MenuItem_ToolTip_NZAxis ),
            "SectionZN", "section", typeof( DefineSectionZN ) ) );

        // View X+ is right and view Y+ is up.
        sectionButton.AddPushButton( CreatePushButtonData(
            "Section View Right",
            ResManager.GetString( Resources.MenuItem_Text_ViewRight ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewRight ),
            "SectionViewRight", "section", typeof( DefineSectionViewXP ) ) );

        // Left runs DefineSectionViewXN, the negative counterpart of the Right entry.
        sectionButton.AddPushButton( CreatePushButtonData(
            "Section View Left",
            ResManager.GetString( Resources.MenuItem_Text_ViewLeft ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewLeft ),
            "SectionViewLeft", "section", typeof( DefineSectionViewXN ) ) );

        // Up and Down run the Y commands, DefineSectionViewYP for Up and DefineSectionViewYN for
        // Down.
        sectionButton.AddPushButton( CreatePushButtonData(
            "Section View Up",
            ResManager.GetString( Resources.MenuItem_Text_ViewUp ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewUp ),
            "SectionViewUp", "section", typeof( DefineSectionViewYP ) ) );

        sectionButton.AddPushButton( CreatePushButtonData(
            "Section View Down",
            ResManager.GetString( Resources.MenuItem_Text_ViewDown ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ViewDown ),
            "SectionViewDown", "section", typeof( DefineSectionViewYN ) ) );

        // The QuickSlice pulldown holds five entries with the group word quickslice. Their
        // resource keys and images use the shorter prefix Qslice.
        PulldownButton quickSliceButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "QuickSlice",
            ResManager.GetString( Resources.ButtonItem_Text_QuickSlice ),
            ResManager.GetString( Resources.ButtonItem_Text_QuickSlice ),
            "QuickSlice" ) ) as PulldownButton;

        // The floor-and-wall entry comes first, followed by wall-and-wall, single wall, origin and
        // thickness, in the order of the calls.
        quickSliceButton.AddPushButton( CreatePushButtonData(
            "QuickSlice Floor Wall",
            ResManager.GetString( Resources.MenuItem_Text_QsliceFW ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QsliceFW ),
            "QsliceFW", "quickslice", typeof( QuickSliceFloorWall ) ) );

        quickSliceButton.AddPushButton( CreatePushButtonData(
            "QuickSlice Wall Wall",
            ResManager.GetString( Resources.MenuItem_Text_QsliceWW ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QsliceWW ),
            "QsliceWW", "quickslice", typeof( QuickSliceWallWall ) ) );

        quickSliceButton.AddPushButton( CreatePushButtonData(
            "QuickSlice Wall",
            ResManager.GetString( Resources.MenuItem_Text_QsliceWa ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QsliceWa ),
            "QsliceWa", "quickslice", typeof( QuickSliceWall ) ) );

        // The Origin entry's resource keys and image are named Ucs, while its fixed name and
        // command type say Origin.
        quickSliceButton.AddPushButton( CreatePushButtonData(
            "QuickSlice Origin",
            ResManager.GetString( Resources.MenuItem_Text_QsliceUcs ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QsliceUcs ),
            "QsliceUcs", "quickslice", typeof( QuickSliceOrigin ) ) );

        // The thickness entry is the last item of the QuickSlice list.
        quickSliceButton.AddPushButton( CreatePushButtonData(
            "QuickSlice Thickness",
            ResManager.GetString( Resources.MenuItem_Text_QsliceThickness ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QsliceThickness ),
            "QsliceThickness", "quickslice", typeof( QuickSliceThickness ) ) );

        // Only button data is made here, not buttons. AddStackedItems takes the data objects and
        // creates both buttons itself, stacked in one column; Revit's overloads accept two or
        // three items.
        PushButtonData clippingManagerButtonData = CreatePushButtonData(
            "Clipping Manager",
            ResManager.GetString( Resources.MenuItem_Text_ClippingManager ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ClippingManager ),
            "ClippingManager", "clippingmanager", typeof( ClippingManager ) );

        // Reset Clipping gets its own image and group word, resetclipping, separate from the
        // manager's clippingmanager.
        PushButtonData resetClippingButtonData = CreatePushButtonData(
            "Reset Clipping",
            ResManager.GetString( Resources.MenuItem_Text_ResetClipping ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ResetClipping ),
            "ResetClipping", "resetclipping", typeof( ResetClipping ) );

        // Last column: manager above reset.
        ribbonPanel.AddStackedItems( clippingManagerButtonData, resetClippingButtonData );
    }
}
