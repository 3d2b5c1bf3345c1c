/*
 * Door variant of the chooser dialog, supplying the localized title and the warning texts shown
 * when a new door type duplicates an existing size and name.
 */
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.UIDialog;

public class DoorFamilyChooseForm : BaseFamilySymbolChooseForm
{
  protected override string Title => ResManager.GetString(Resources.SelectDoorFamilySymbol);

  protected override string SizeAlreadyAddedMessageTitle => ResManager.GetString(Resources.DoorSizeAlreadyAddedMessageTitle);

  protected override string SizeAlreadyAddedMessage => ResManager.GetString(Resources.DoorSizeAlreadyAddedMessage);

  public DoorFamilyChooseForm(ChooseTypeFormContainer data) : base(data)
  {
  }
}
