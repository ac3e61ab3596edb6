using System;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
  // This class adds a button that loads the utility value and unit chosen for a temperature
  //   DataElement into the target DataElements.
  // The values come from the internal list 'InternalList:UtilityTemperature' that consists of two
  //   fields: the first is the Value and the second is the Unit.
  public class ABPDUtilityLoader : Button, ABPDUnwinder
	{
		private SchemeNode SchemeNode { get; set; }
    private DataElement DataElement { get; set; }
    
    private DataElement[] DataElementTargets;
    private Operations.DynamicListManager.DynamicListManager DynamicListManager;

		public ABPDUtilityLoader(SchemeNode sn, string sTargets)    
		{
      SchemeNode = sn;
      DataElement = SchemeNode.DataElement;

      // Only the type id and type are overwritten per target below, so each target key keeps the
      // rest of the source element's key.
      Key key = new Key(DataElement.Key.EncodedKey);
      TypeDataElement tde = null;

      // An empty sTargets still yields one segment, which resolves through GetDataElementType like
      // any other name.
      string[] sTargetsColection = sTargets.Split(';');
      DataElementTargets = new BelneLia.BatchPlus.Types.DataElement[sTargetsColection.Length];

      OperationsTypeManager otm = OperationsTypeManager.GetOperationsTypeManagerSingleton();
      DataOperation dop = SchemeNode.WPFForm().DOP;
      DynamicListManager = SchemeNode.WPFForm().DynamicListManager;

      // Called once here so the utility temperature list is prepared before any click reads it
      // through GetValueColumn.
      DynamicListManager.GetUtilityTemperature("InternalList:UtilityTemperature");

      // i advances only on a resolved type, so resolved targets pack at the front and unresolved
      // names leave trailing null slots, which the click handler skips.
      int i = 0;
      foreach (string s in sTargetsColection)
      {
        tde = otm.GetDataElementType(s);
        if(tde != null)
        {
          key.DataElementTypeID = tde.DataElementID;
          key.Type = tde.Type;
          DataElementTargets[i++] = dop.DataElements[key.EncodedKey];
        }
      }

			this.Content = "Load Specified Utility Values";
      this.Foreground = ABPDMediaResources.scbLabelForeground;
      this.FontSize = 10;
      this.Click += new System.Windows.RoutedEventHandler(ABPDUtilityLoader_Click);
		}

    void ABPDUtilityLoader_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      ABPDComboBox ctlSource = (DataElement.SchemeNode.Control) as ABPDComboBox;
      // The source combo box's edit row decides which row of every target and unit element is
      // written.
      int EditIndex = ctlSource.EditViewIndex;
      string UOMValue;

      // Nothing is copied while the source element has no rows or no data.
      if (DataElement.Count > 0 && DataElement.HasData)
      {
        foreach (DataElement de in DataElementTargets)
        {
          if (de == null)
          { continue; }

          // Set Proper Row Index
          if (de.Count > EditIndex)
          {
            de.RowIndex = EditIndex;
          }

          // The list entry is looked up by the source value and is expected as "value;unit", for
          // example "150;C" gives value "150" and unit "C".
          UOMValue = DynamicListManager.GetValueColumn("InternalList:UtilityTemperature", DataElement.Value);

          // A null or single-space entry means no utility value was chosen, so the target is left
          // untouched and no edit is reported.
          if (UOMValue != null && UOMValue != " ")
          {
            char[] CharSep = new char[1];
            CharSep[0] = ';';
            string[] Segments;

            Segments = UOMValue.Split(CharSep);

            if (Segments.Length > 0 && Segments[0] != " ")
            {
              // Flags mark the value as loaded from the list rather than typed by the user or
              // defaulted.
              de.Value = Segments[0];
              de.IsUserValue = false;
              de.IsLoadedValue = true;
              de.IsDefaultValue = false;

              ABPDTextBox ctlTarget = de.SchemeNode.Control as ABPDTextBox;
              ctlTarget.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            }

            if (Segments.Length > 1 && de.AssociatedUOM != null)
            {
              // This is an excellent example where moving to the proper
              //   RowIndex will not change anything. The assumption is that
              //   the number of UOMs does not increase every time the Utility
              //   Values/UOM List is edited.
              if (de.AssociatedUOM.Count > EditIndex)
              {
                de.AssociatedUOM.RowIndex = EditIndex;
              }

              // The unit text is mapped through the unit element's own internal list before it is
              // assigned.
              string UnitValue = DynamicListManager.GetValueColumn(de.AssociatedUOM.InternalListName, Segments[1]);
              ABPDComboBox ctlUOM = de.AssociatedUOM.SchemeNode.Control as ABPDComboBox;
              
              // For Site Defined, multiple entries the refresh fails to properly caches the value,
              //   regardless of the situation checking the results it not result eqivalence of or
              //   cached value. This resolves the problem.
              de.AssociatedUOM.Value = UnitValue;
              de.AssociatedUOM.IsUserValue = false;
              de.AssociatedUOM.IsLoadedValue = true;
              de.AssociatedUOM.IsDefaultValue = false;
              ctlUOM.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);
            }
            
            // Activate order.
            SchemeNode.WPFForm().Notification_EditOccurred(SchemeNode);
            SchemeNode.WPFForm().Form_Perform_Validation();
          }
        }
      }
    }

    public void Unwind()
    {
      SchemeNode = null;
      DataElement = null;

      // Slots are cleared before the array is dropped so nothing held by a copied reference keeps
      // the elements alive.
      if (DataElementTargets != null)
      {
        for (int i = 0; i < DataElementTargets.Length; i++)
        { DataElementTargets[i] = null; }
      }
      DataElementTargets = null;
    }
  }
  
  // This class is used to add the text button "Locate File..." for the ABPDTextBox controls.
  // It gives access to the FileOpenDialog to get a particular file from the system.  It then
  // puts the returned information into the ABPDTextBox.
  // The returned information will be the full path of the selected file.
  public class ABPDFilePath : Button, ABPDUnwinder
	{
    private ABPDTextBox ABPDTextBoxAssociate { get; set; }

		public ABPDFilePath(ABPDTextBox abpdtb)
		{
      ABPDTextBoxAssociate = abpdtb;

			this.Content = "Locate File...";
      this.Foreground = ABPDMediaResources.scbLabelForeground;
      this.Click += new System.Windows.RoutedEventHandler(ABPDFilePath_Click);
		}

    public void ABPDFilePath_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
      ofd.Filter = "Excel Worksheets (*.xls;*.xlsx;*.xlsm)|*.xls;*.xlsx;*.xlsm"; 
      ofd.FilterIndex = 1; 
      ofd.CheckFileExists = true; 
      ofd.CheckPathExists = true; 
      ofd.Multiselect = false;
      // ShowDialog returns null or false when the user cancels; only an explicit true applies the
      // path.
      bool? result = ofd.ShowDialog();

      if (result != null && result == true)
      {
        // A picked file counts as a user value, clearing the loaded and default flags.
        ABPDTextBoxAssociate.DataElementConnection.IsUserValue = true;
        ABPDTextBoxAssociate.DataElementConnection.IsDefaultValue = false;
        ABPDTextBoxAssociate.DataElementConnection.IsLoadedValue = false;
        ABPDTextBoxAssociate.DataElementConnection.Value = ofd.FileName;
        // The data element is set first and then pushed into the text box, so the control shows
        // the stored value.
        ABPDTextBoxAssociate.ShuttleDataValue(DataShuttleDirection.BusinessObjectToUserInterface);

        // As with the utility loader, the edit notice comes before validation.
        ABPDTextBoxAssociate.DataElementConnection.SchemeNode.WPFForm().Notification_EditOccurred(
          ABPDTextBoxAssociate.DataElementConnection.SchemeNode);

        ABPDTextBoxAssociate.DataElementConnection.SchemeNode.WPFForm().Form_Perform_Validation();
      }
    }
    
    public void Unwind()
    {
      if (ABPDTextBoxAssociate != null)
      {
        // Removal works because a delegate built from the same method and instance compares equal
        // to the one added.
        this.Click -= new System.Windows.RoutedEventHandler(ABPDFilePath_Click);
        // Unwinding the button also unwinds the text box it was built for.
        ((ABPDUnwinder)ABPDTextBoxAssociate).Unwind();
      }
      ABPDTextBoxAssociate = null;
    }
	}
}
