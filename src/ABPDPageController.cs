/*
 * Presents a paged data element as a bordered list of entries, one per row. Above the list is an
 * input: a combo box when the element names an internal list, otherwise a text box, plus an
 * optional second input for a paired element, and Add, Delete and Copy buttons. Each list item's
 * Tag holds the row index it shows, and selecting an item moves the element's RowIndex and the
 * PageManager's PageIndex to that row, then refreshes and enables or disables every managed
 * element's control. Adding appends a row and a page, fills defaults and runs the command
 * processor; deleting removes the page and row and renumbers later Tags. The controller registers
 * with DynamicListManager so list changes refill its combos and rebuild the list through
 * LoadPageController, and Unwind removes that registration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelneLia.BatchPlus.Operations.Commands;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.ApplicationABPD;
using System.Windows.Media;
using System.Windows.Documents;
using System.Data;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    using BelneLia.BatchPlus.Operations.DynamicListManager;
	/// <summary>
	/// Implements the page-controller, display-modifier, command-control and unwinder contracts so
	/// the form can drive it like its other controls; several of those members have empty bodies
	/// here.
	/// </summary>
	public class ABPDPageController : Border, ABPDPageControllerInterface, IDynamicListManagerUpdate, ABPDPageControlInterface, ABPDDisplayModifier, ABPDCommandControlInterface, ABPDUnwinder
	{
		/// <summary>
		/// Instance used for list lookups and value/display-name conversions; registration for
		/// list-change callbacks goes through the static DynamicListManager.RegisterForUpdates
		/// instead.
		/// </summary>
		private DynamicListManager dlm = null;
		/// <summary>
		/// Created only when the primary element has no internal list; otherwise cb is created, so
		/// with a DataElement present exactly one of tb and cb is non-null after Initialize.
		/// </summary>
		private TextBox tb = null;
		/// <summary>
		/// Second text input, created only when DataElementSecond exists without an internal list;
		/// unlike tb it has no TextChanged validation.
		/// </summary>
		private TextBox tbSecond = null;
		private ComboBox cb = null;
		private ComboBox cbSecond = null;
		public SchemeNode SchemeNode { get; set; }

		//DataElement can either be a list type, or a text type.
		private DataElement DataElement { get; set; }
		/// <summary>
		/// Optional paired element, set only by the three-argument constructor; each entry then
		/// shows "first &amp; second", and both elements gain and lose a row together.
		/// </summary>
		private DataElement DataElementSecond { get; set; }
		/// <summary>
		/// Taken from the primary element; its ManagedElements are the controls refreshed and
		/// enabled on each selection.
		/// </summary>
		private PageManager PageManager { get; set; }

		/// <summary>
		/// Each ListBoxItem's Tag is the row index it represents, which can differ from the item's
		/// position when LoadPageController skips rows.
		/// </summary>
		private ListBox lb = new ListBox();
		private Button btnAdd = new Button();
		private Button btnDelete = new Button();
		/// <summary>
		/// Inner border that holds the whole layout; the focus handler and the adornment handler
		/// are attached to it.
		/// </summary>
		private Border bdr = new Border();
		/// <summary>
		/// Hidden unless the list is the emissions equipment list; Visibility.Hidden still reserves
		/// its space in the stack panel.
		/// </summary>
		private Button btnCopy = new Button();

		/// <summary>
		/// Draws adornments such as the error marker on bdr; the ABPDDisplayModifier members
		/// forward to it.
		/// </summary>
		private ABPDDisplayAdornamentsServiceHandler dash = null;
		private bool TextBoxFirstNumeric = false;
		/// <summary>
		/// Takes effect only together with TextBoxFirstNumeric, because the range test sits inside
		/// the numeric branch of Event_Textbox_TextChanged.
		/// </summary>
		private bool TextBoxGreaterThanZero = false;

		/// <summary>
		/// DataElementSecond is assigned before Initialize because Initialize reads it to decide
		/// whether to build a second combo box or a second text box.
		/// </summary>
		public ABPDPageController(SchemeNode snArg, DynamicListManager dlmArg, DataElement deSecond)
		{
			this.DataElementSecond = deSecond;
			Initialize(snArg, dlmArg);
		}

		public ABPDPageController(SchemeNode snArg, DynamicListManager dlmArg)
		{
			Initialize(snArg, dlmArg);
		}

		~ABPDPageController()
		{
		}

		/// <summary>
		/// Undoes the update registration and detaches from a parent Grid; a parent of any other
		/// type is left in place. It then drops the references to the data elements, the list
		/// manager and the child controls.
		/// </summary>
		public void Unwind()
		{
			DynamicListManager.UnregisterForUpdates(this);
			if (this.Parent is Grid)
			{
				(this.Parent as Grid).Children.Remove(this);
			}
			this.SchemeNode = null;
			this.DataElement = null;
			this.DataElementSecond = null;
			this.dlm = null;
			this.tb = null;
			this.tbSecond = null;
			this.cb = null;
			this.cbSecond = null;
			this.btnAdd = null;
			this.btnDelete = null;
			this.bdr = null;
			this.btnCopy = null;
			this.dash = null;
			this.Child = null;
		}

		/// <summary>
		/// Set when the primary list name is exactly "EquipmentID:EmissionsEquipmentSources"; combo
		/// options then load each time the drop-down opens, and the copy button is shown.
		/// </summary>
		private bool IsEmissionsEquipmentSources { get; set; }

		/// <summary>
		/// Set when the primary list name starts with "FormFieldSourcedList"; options then come
		/// from form data each time the drop-down opens.
		/// </summary>
		private bool IsFormFieldSourcedListSources { get; set; }

		#region Initialize
		/// <summary>
		/// Builds the whole control: it stores the scheme node and list manager, marks the primary
		/// element read-only, builds the inputs by list kind, fills the list box from existing rows
		/// and attaches the layout. The nesting is bdr inside this Border, holding a vertical stack
		/// of the combo row, any text boxes, Add, the list, Delete and Copy.
		/// </summary>
		public void Initialize(SchemeNode snArg, DynamicListManager dlmArg)
		{
			this.SchemeNode = snArg;
			this.dlm = dlmArg;
			this.DataElement = this.SchemeNode.DataElement;
			this.PageManager = this.SchemeNode.DataElement.PageManager;
			this.DataElement.IsReadOnly = true;

			//put a border around the entire entity 
			this.BorderBrush = ABPDMediaResources.scbBorderLightHalfOpacity;
			this.BorderThickness = new Thickness(1.0);
			this.CornerRadius = new CornerRadius(11.0);
			this.Padding = new Thickness(3.0);
			this.btnCopy.Visibility = Visibility.Hidden;

			this.bdr.BorderBrush = ABPDMediaResources.scbBorderLightHalfOpacity;
			this.bdr.BorderThickness = new Thickness(1.0);
			this.bdr.CornerRadius = new CornerRadius(11.0);
			this.bdr.Padding = new Thickness(3.0);

			//setup the layout of the GUI entity 
			StackPanel outersp = new StackPanel();
			outersp.Orientation = Orientation.Vertical;
			StackPanel topsp = new StackPanel();
			topsp.Orientation = Orientation.Horizontal;
			outersp.Children.Add(topsp);

			this.btnAdd.Content = "Add New Item";
			this.btnAdd.MaxHeight = 25;
			this.btnAdd.MinWidth = 40;
			this.btnAdd.VerticalAlignment = VerticalAlignment.Bottom;
			this.btnAdd.Click += new RoutedEventHandler(Event_Add_Click);
			// Add and Delete start disabled; the input handlers enable Add once the input is
			// acceptable, and a list selection enables Delete.
			this.btnAdd.IsEnabled = false;
			this.btnDelete.Content = "Delete Selected Item";
			this.btnDelete.MaxHeight = 25;
			this.btnDelete.MinWidth = 40;
			this.btnDelete.VerticalAlignment = VerticalAlignment.Bottom;
			this.btnDelete.Click += new RoutedEventHandler(Event_Delete_Click);
			this.btnDelete.IsEnabled = false;

			this.lb.BorderBrush = Brushes.Transparent;
			this.lb.VerticalAlignment = VerticalAlignment.Stretch;
			this.lb.SelectionMode = System.Windows.Controls.SelectionMode.Single;
			this.lb.Loaded += new RoutedEventHandler(Event_Loaded);

			// A non-null placeholder is needed for WPF to raise ToolTipOpening, where the real
			// tooltip is built.
			this.lb.ToolTip = "";
			this.lb.ToolTipOpening += new ToolTipEventHandler(Event_Listbox_ToolTipOpening);

			this.lb.SelectionChanged += new SelectionChangedEventHandler(Event_Listbox_SelectionChanged);

			// Combo boxes go in the horizontal top row, text boxes directly in the vertical stack.
			if (this.DataElement != null && this.DataElement.InternalListName != null) //if a list is specified, we need to create a combo box 
			{
				this.cb = new ComboBox();
				this.cb.SelectionChanged += new SelectionChangedEventHandler(PrimaryCombobox_SelectionChanged);
				this.cb.DropDownClosed += new EventHandler(PrimaryCombobox_DropDownClosed);
				topsp.Children.Add(this.cb);
				// Registering lets UpdateDynamicLists refill this combo when its list changes; the
				// emissions and form-field kinds also rebuild their items on each drop-down open.
				DynamicListManager.RegisterForUpdates(this);
				if (this.DataElement.InternalListName == "EquipmentID:EmissionsEquipmentSources")
				{
					this.IsEmissionsEquipmentSources = true;
					this.cb.DropDownOpened += new EventHandler(EmissionEquipmentListLoad_DropDownOpened);
					this.btnCopy.Content = "Copy Non-Ideal Parameters to all configurations";
					this.btnCopy.FontSize = 10;
					this.btnCopy.Click += new RoutedEventHandler(btnCopy_Click);
					this.btnCopy.Visibility = Visibility.Visible;
					// Enabled only once an entry is selected in the list.
					this.btnCopy.IsEnabled = false;
				}
				else if (this.DataElement.InternalListName.StartsWith("FormFieldSourcedList"))
				{
					this.IsFormFieldSourcedListSources = true;
					this.cb.DropDownOpened += new EventHandler(FormFieldSourcedList_DropDownOpened);
				}
				else
				{
					//load the combobox options into the combo box 
					DataSet dsTemp = this.dlm.GetAllLists();
					if (dsTemp.Tables.Contains(this.DataElement.InternalListName))
					{
						foreach (DataRow dr in dsTemp.Tables[this.DataElement.InternalListName].Rows)
						{
							this.cb.Items.Add(dr["DisplayNameColumn"]);
						}
					}
				}
			}
			else if (this.DataElement != null) //if no list is specified, we need to use a text box 
			{
				this.tb = new TextBox();
				this.tb.TextChanged += new TextChangedEventHandler(Event_Textbox_TextChanged);
				outersp.Children.Add(this.tb);
			}

			if (this.DataElementSecond != null && this.DataElementSecond.InternalListName != null)
			{
				this.cbSecond = new ComboBox();
				this.cbSecond.SelectionChanged += new SelectionChangedEventHandler(SecondaryCombobox_SelectionChanged);
				this.cbSecond.DropDownClosed += new EventHandler(SecondaryCombobox_DropDownClosed);
				topsp.Children.Add(this.cbSecond);
				DynamicListManager.RegisterForUpdates(this);
				DataSet dsTemp = this.dlm.GetAllLists();
				// As for the first combo, a table not loaded yet leaves it empty.
				if (dsTemp.Tables.Contains(this.DataElementSecond.InternalListName))
				{
					foreach (DataRow dr in dsTemp.Tables[this.DataElementSecond.InternalListName].Rows)
					{
						this.cbSecond.Items.Add(dr["DisplayNameColumn"]);
					}
				}
			}
			else if (this.DataElementSecond != null)
			{
				//its a text box
				this.tbSecond = new TextBox();
				outersp.Children.Add(this.tbSecond);
			}

			// Runs before the controls are attached; it needs only lb and the input fields set
			// above.
			LoadPageController();                           // load existing data into the list box 
			outersp.Children.Add(this.btnAdd);
			outersp.Children.Add(this.lb);
			outersp.Children.Add(this.btnDelete);
			outersp.Children.Add(this.btnCopy);
			this.bdr.Child = outersp;
			this.Child = this.bdr;

			// Focus anywhere inside the control is reported to the form against this scheme node.
			this.bdr.GotFocus += new RoutedEventHandler(Event_GotFocus);
			// Created last, once bdr holds its content.
			this.dash = new ABPDDisplayAdornamentsServiceHandler(this.bdr, this);
		}

		/// <summary>
		/// Rebuilds the list box from the element's rows. For the emissions and form-field kinds it
		/// first gathers the allowed values, and with a paired element any row whose value is not
		/// among them is left out, which is why an item's Tag and position can differ. It moves
		/// RowIndex while reading and resets both elements to row 0 afterwards.
		/// </summary>
		public void LoadPageController()
		{
			Dictionary<string, string> emissionEquipmentList = null;
			if (this.IsEmissionsEquipmentSources)
			{
				emissionEquipmentList = new Dictionary<string, string>();
				// Collects each value found in any emission source element, mapped to its display
				// name in the emissions list; paired rows whose value is not in this map are not
				// listed below.
				List<DataElement> lstEmissionSources = this.SchemeNode.WPFForm().EmissionManager.GetEmissionSourceDataElements(this.DataElement.SchemeNode.WPFForm().DOP);
				if (lstEmissionSources != null)
				{
					foreach (DataElement emissionEquipment in lstEmissionSources)
					{
						// Unpaged elements are walked over their Count rows, paged ones over every
						// page and PageSize rows per page; ContainsKey keeps the first occurrence
						// of each value.
						if (!emissionEquipment.IsPaged)
						{
							for (int emissionEquipmentIndex = 0; emissionEquipmentIndex < emissionEquipment.Count; emissionEquipmentIndex++)
							{
								emissionEquipment.RowIndex = emissionEquipmentIndex;
								if (emissionEquipment.Count > 0 && emissionEquipment.Value != null && emissionEquipment.HasData == true && !emissionEquipmentList.ContainsKey(emissionEquipment.Value))
								{
									string displayListValue = this.dlm.GetDisplayNameColumn("EquipmentID:EmissionsEquipmentSources", emissionEquipment.Value);
									emissionEquipmentList.Add(emissionEquipment.Value, displayListValue);
								}
							}
						}
						else
						{
							for (int pageIndex = 0; pageIndex < emissionEquipment.PageManager.PageCount; pageIndex++)
							{
								emissionEquipment.PageManager.PageIndex = pageIndex;
								for (int emissionEquipmentIndex = 0; emissionEquipmentIndex < emissionEquipment.PageManager.PageSize; emissionEquipmentIndex++)
								{
									emissionEquipment.RowIndex = emissionEquipmentIndex;
									if (emissionEquipment.Count > 0 && emissionEquipment.Value != null && emissionEquipment.HasData == true && !emissionEquipmentList.ContainsKey(emissionEquipment.Value))
									{
										string displayListValue = this.dlm.GetDisplayNameColumn("EquipmentID:EmissionsEquipmentSources", emissionEquipment.Value);
										emissionEquipmentList.Add(emissionEquipment.Value, displayListValue);
									}
								}
							}
						}
					}
				}
			}

			// Keys and values are both the display name, so the lookup only tests membership;
			// Dictionary.Add throws if the same display name appears twice.
			Dictionary<string, string> formFieldSourcedList = new Dictionary<string, string>();
			if (this.IsFormFieldSourcedListSources)
			{
				DataSet dsTemp = this.dlm.GetDynamicListFromDataElement(this.DataElement.SchemeNode.WPFForm().DOP, this.DataElement.InternalListName, true);
				foreach (DataRow dr in dsTemp.Tables[this.DataElement.InternalListName].Rows)
				{
					string key = (string)dr["DisplayNameColumn"];
					formFieldSourcedList.Add(key, key);
				}
			}

			this.lb.Items.Clear();
			if (this.cb != null)
			{
				string pageItem = "";
				for (int i = 0; i < this.DataElement.Count; i++)
				{
					pageItem = "";
					this.DataElement.RowIndex = i;
					// Both elements are stepped to the same row, since a paired entry joins row i
					// of each, shown as "A & B".
					if (this.DataElementSecond != null)
					{
						this.DataElementSecond.RowIndex = i;
						if (this.IsEmissionsEquipmentSources)
						{
							if (emissionEquipmentList.ContainsKey(this.DataElement.Value))
							{
								pageItem = emissionEquipmentList[this.DataElement.Value]; ;
								pageItem += " & ";
								pageItem += this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
								ListBoxItem lbi = new ListBoxItem();
								lbi.Tag = i;
								lbi.Content = pageItem;
								this.lb.Items.Add(lbi);
								// Only the emissions kind colors items here, by the row's default
								// flag; DisplayUserState later repaints every item in the user
								// color.
								if (this.DataElement.IsDefaultValue)
								{
									lbi.Foreground = ABPDMediaResources.scbValueDefault;
								}
								else
								{
									lbi.Foreground = ABPDMediaResources.scbValueUser;
								}
							}
						}
						else if (this.IsFormFieldSourcedListSources)
						{
							if (formFieldSourcedList.ContainsKey(this.DataElement.Value))
							{
								pageItem = formFieldSourcedList[this.DataElement.Value]; ;
								pageItem += " & ";
								pageItem += this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
								ListBoxItem lbi = new ListBoxItem();
								lbi.Tag = i;
								lbi.Content = pageItem;
								this.lb.Items.Add(lbi);
							}
						}
						else
						{
							pageItem = this.dlm.GetDisplayNameColumn(this.DataElement.InternalListName, this.DataElement.Value);
							pageItem += " & ";
							pageItem += this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
							ListBoxItem lbi = new ListBoxItem();
							lbi.Tag = i;
							lbi.Content = pageItem;
							this.lb.Items.Add(lbi);
						}
					}
					else
					{
						// Without a pair, rows without data are skipped, so the Tags can have
						// gaps.
						if (this.DataElement.HasData)
						{
							ListBoxItem lbi = new ListBoxItem();
							lbi.Tag = i;
							lbi.Content = this.dlm.GetDisplayNameColumn(this.DataElement.InternalListName, this.DataElement.Value);
							this.lb.Items.Add(lbi);
						}
					}
				}
				if (this.DataElement != null)
					this.DataElement.RowIndex = 0;
				if (this.DataElementSecond != null)
					this.DataElementSecond.RowIndex = 0;
			}
			else if (this.tb != null)
			{
				// Text entries show raw values with no list lookups, and every row is listed,
				// including empty ones.
				string pageItem = "";
				for (int i = 0; i < this.DataElement.Count; i++)
				{
					pageItem = "";
					this.DataElement.RowIndex = i;
					if (this.DataElementSecond != null)
					{
						ListBoxItem lbi = new ListBoxItem();
						lbi.Tag = i;
						pageItem = this.DataElement.Value;
						pageItem += " & ";
						pageItem += this.DataElementSecond.Value;
						lbi.Content = pageItem;
						this.lb.Items.Add(lbi);
					}
					else
					{
						ListBoxItem lbi = new ListBoxItem();
						lbi.Tag = i;
						lbi.Content = this.DataElement.Value;
						this.lb.Items.Add(lbi);
					}
				}
				this.DataElement.RowIndex = 0;
				if (this.DataElementSecond != null)
				{
					this.DataElementSecond.RowIndex = 0;
				}
			}
		}

		/// <summary>
		/// Selects the entry that shows the given page, which makes that page current.
		/// </summary>
		public void SelectPage(int nPageIndex)
		{
			// Setting SelectedItem raises Event_Listbox_SelectionChanged, which moves the row and
			// page indexes; if no Tag matches, the selection stays as it was.
			foreach (ListBoxItem lbi in this.lb.Items)
			{
				if ((int)lbi.Tag == nPageIndex) this.lb.SelectedItem = lbi;
			}
		}

		/// <summary>
		/// Selects the first entry only when nothing is selected yet; an existing selection is
		/// kept.
		/// </summary>
		public void SetSelected0()
		{
			if (this.DataElement != null)
			{
				if (this.lb.SelectedIndex < 0)
					this.lb.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Repaints every entry in the user color, replacing the default color set by
		/// LoadPageController. When the list has entries it then ensures one is selected, choosing
		/// the first if none is.
		/// </summary>
		public void DisplayUserState()
		{
			foreach (ListBoxItem lbi in this.lb.Items)
			{
				lbi.Foreground = ABPDMediaResources.scbValueUser;
			}
			if (lb.Items.Count > 0)
			{
				int index = lb.SelectedIndex;
				if (this.lb.SelectedIndex < 0)
				{
					this.lb.SelectedIndex = 0;
				}
				else
				{
					this.lb.SelectedIndex = index;
				}
			}
		}
		#endregion Initialize

		/// <summary>
		/// Re-runs the Add-button check after a choice; that check reads the combo texts directly,
		/// so a null sender and null arguments are enough.
		/// </summary>
		private void PrimaryCombobox_DropDownClosed(object sender, EventArgs e)
		{
			PrimaryCombobox_SelectionChanged(null, null);
		}

		/// <summary>
		/// Calls the primary check as well, because that check tests both combos when a second one
		/// exists.
		/// </summary>
		private void SecondaryCombobox_DropDownClosed(object sender, EventArgs e)
		{
			PrimaryCombobox_SelectionChanged(null, null);
		}

		/// <summary>
		/// The message appears only when the emission manager reports success; a false result shows
		/// nothing.
		/// </summary>
		private void btnCopy_Click(object sender, RoutedEventArgs e)
		{
			if (SchemeNode.WPFForm().EmissionManager.CopyNonIdealParamtersInDop(SchemeNode.WPFForm().DOP) == true)
			{
				System.Windows.MessageBox.Show("Copy complete.", "Emissions Configuration Notification", MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		/// <summary>
		/// Rebuilds the options on every open so they reflect the current form data.
		/// </summary>
		private void FormFieldSourcedList_DropDownOpened(object sender, EventArgs e)
		{
			cb.Items.Clear();

			DataSet dsTemp = this.dlm.GetDynamicListFromDataElement(this.DataElement.SchemeNode.WPFForm().DOP, this.DataElement.InternalListName, true);
			foreach (DataRow dr in dsTemp.Tables[this.DataElement.InternalListName].Rows)
			{
				cb.Items.Add(dr["DisplayNameColumn"]);
			}
		}

		/// <summary>
		/// Rebuilds the emissions equipment options from the current form data on every open.
		/// </summary>
		private void EmissionEquipmentListLoad_DropDownOpened(object sender, EventArgs e)
		{
			cb.Items.Clear();

			//load the combobox options into the combo box 
			ComboBoxItem currentCbi = new ComboBoxItem();
			DataSet dsTemp = this.dlm.GetEmissionsEquipmentList("EquipmentID:EmissionsEquipmentSources", this.DataElement.SchemeNode.WPFForm().DOP);
			foreach (DataRow dr in dsTemp.Tables["EquipmentID:EmissionsEquipmentSources"].Rows)
			{
				cb.Items.Add(dr["DisplayNameColumn"]);
			}
		}

		/// <summary>
		/// Validates the first text box and sets Add's enabled state. With TextBoxFirstNumeric, the
		/// previous validation message is cleared first and the error adornment removed if no other
		/// messages remain. Examples: "abc" fails to parse and leaves permissibleConversion null,
		/// so the numeric message is added; "-3" with TextBoxGreaterThanZero parses to -3, and the
		/// catch finds it non-null and adds the greater-than-0 message; "5" enables Add.
		/// </summary>
		private void Event_Textbox_TextChanged(object sender, TextChangedEventArgs e)
		{
			bool bDisableButton = true;
			btnAdd.IsEnabled = false;

			if (this.TextBoxFirstNumeric == true)
			{
				this.DataElement.ErrorMessages_Clear("PageControllerInputValidation", CommandEvents.High);
				if (DataElement.ErrorMessages_Count() == 0)
				{
					this.dash.ABPDDisplayModifier_Remove(Adornments.Error);
				}
			}
			else
			{
				bDisableButton = false;
			}

			// Empty text skips this block, so Add stays disabled from the start of the method.
			if (this.tb.Text != null && this.tb.Text.Length > 0)
			{
				double? permissibleConversion = null;
				if (this.TextBoxFirstNumeric == true)
				{
					try
					{
						permissibleConversion = Convert.ToDouble(this.tb.Text);
						if (this.TextBoxGreaterThanZero == true && permissibleConversion <= 0.0)
						{
							// Throwing here sends an out-of-range number into the same catch as a
							// failed parse. Because permissibleConversion is already set by then,
							// the catch can tell the two cases apart.
							throw new Exception();
						}
						bDisableButton = false;
					}
					catch (Exception) //problem if conversion failed.
					{
						if (this.TextBoxGreaterThanZero == true && permissibleConversion != null)
						{
							this.DataElement.ErrorMessages_AddCore("PageControllerInputValidation", CommandEvents.High, "The value specified must be greater than 0.");
						}
						else
						{
							this.DataElement.ErrorMessages_AddCore("PageControllerInputValidation", CommandEvents.High, "Only numeric values may be specified.");
						}

						this.dash.ABPDDisplayModifier_Add(Adornments.Error);
						// Marks the text change as handled after a failed check.
						e.Handled = true;
					}
				}
				if (bDisableButton == false)
				{
					btnAdd.IsEnabled = true;
				}
				else
				{
					btnAdd.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Enables Add when the first combo's text is not null and not a single space and the item
		/// newly chosen in the second combo is non-empty.
		/// </summary>
		private void SecondaryCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cb.Text != null && cb.Text != " " && e.AddedItems.Count > 0 && e.AddedItems[0] != null && (string)e.AddedItems[0] != "")
			{
				btnAdd.IsEnabled = true;
			}
			else
			{
				btnAdd.IsEnabled = false;
			}
		}

		/// <summary>
		/// Add is enabled only when every combo present has text other than empty or a single
		/// space.
		/// </summary>
		private void PrimaryCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.cbSecond != null)
			{
				if (!string.IsNullOrEmpty(this.cb.Text) && this.cb.Text != " " && !string.IsNullOrEmpty(this.cbSecond.Text) && this.cbSecond.Text != " ")
				{
					this.btnAdd.IsEnabled = true;
				}
				else
				{
					this.btnAdd.IsEnabled = false;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(this.cb.Text) && this.cb.Text != " ")
				{
					this.btnAdd.IsEnabled = true;
				}
				else
				{
					this.btnAdd.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Tells the form this scheme node now has focus.
		/// </summary>
		private void Event_GotFocus(object sender, RoutedEventArgs e)
		{
			this.SchemeNode.WPFForm().Notification_FocusedObject(this.SchemeNode);
		}

		#region CommandManagement
		/// <summary>
		/// Deletes the selected entry's page and row, renumbers later Tags and selects the first
		/// entry, or disables the managed controls when none remain. With no rows left, the group's
		/// NoCalculation check box is set checked as a user value; otherwise any default-flagged
		/// rows become user values. The command, edit and validation steps at the end run whether
		/// or not an entry was selected.
		/// </summary>
		private void Event_Delete_Click(Object sender, RoutedEventArgs e)
		{
			if (this.lb.SelectedIndex > -1)
			{
				// Each item keeps the row (and page) it shows, since entries can be hidden. That page
				// is removed first, then the row, on both elements; later items move up one row.
				int index = (int)((ListBoxItem)this.lb.SelectedItem).Tag;
				this.DataElement.PageManager.PageIndex = index;
				this.DataElement.PageDelete();
				this.DataElement.RowIndex = index;
				this.DataElement.Delete();
				if (this.DataElementSecond != null)
				{
					this.DataElementSecond.RowIndex = index;
					this.DataElementSecond.Delete();
				}
				this.lb.Items.Remove(this.lb.SelectedItem);
				foreach (ListBoxItem lbiLater in this.lb.Items)
				{
					// Example: with Tags 0, 1 and 3 (row 2 hidden), deleting Tag 1 leaves Tags 0
					// and 2 for the rows that moved up.
					if ((int)lbiLater.Tag > index) lbiLater.Tag = (int)lbiLater.Tag - 1;
				}
				if (this.lb.Items.Count > 0)
				{
					// Selecting raises the selection handler, which moves the row and page indexes
					// to that entry.
					this.lb.SelectedIndex = 0;
				}
				else
				{
					// With no entries left, each managed element's control is refreshed and
					// disabled, as there is no page to edit.
					foreach (DataElement elem in this.PageManager.ManagedElements)
					{
						((ABPDPageControllerInterface)elem.SchemeNode.Control).PageController_IndexUpdate();
						this.SetState(elem, false);
					}
					this.btnDelete.IsEnabled = false;
					this.btnCopy.IsEnabled = false;
				}

				if (this.DataElement.Count == 0)
				{
					foreach (DataElement de in this.DataElement.DataGroup.DataElements)
					{
						// Matched by both the control type and the element name "NoCalculation".
						if (de.SchemeNode.Control is ABPDCheckBox && de.Name == "NoCalculation")
						{
							((ABPDCheckBox)de.SchemeNode.Control).IsChecked = true;
							de.Value = de.TrueValue;
							de.IsUserValue = true;
							de.IsDefaultValue = false;
							de.IsLoadedValue = false;
						}
					}
				}
				else
				{
					// RowIndex is saved and restored around the scan so the loop does not leave
					// the element on its last row.
					int saveRowIndex = this.DataElement.RowIndex;
					for (int k = 0; k < this.DataElement.Count; k++)
					{
						this.DataElement.RowIndex = k;
						if (this.DataElement.IsDefaultValue == true)
						{
							this.DataElement.IsDefaultValue = false;
							this.DataElement.IsUserValue = true;
						}
					}
					this.DataElement.RowIndex = saveRowIndex;
				}
			}
			// Flags the form's data change as a removal before the command processor runs.
			this.SchemeNode.WPFForm().DataChangedNegativeCase = true;
			CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(this.SchemeNode.DataElement, CommandEvents.High);
			CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(this.SchemeNode.DataElement, CommandEvents.High);
			this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
			this.SchemeNode.WPFForm().Form_Perform_Validation();
			this.DisplayUserState();
		}

		/// <summary>
		/// Appends a row to the primary element, and to the paired one, then appends a page and
		/// moves to it. It fills managed elements with form defaults, stores the chosen input, adds
		/// a list entry and runs commands, validation and edit notification. Example: with Count 2,
		/// Add makes Count 3 and RowIndex 2; if PageAppend adds one page, PageIndex becomes the new
		/// last page, and the new entry's Tag is 2.
		/// </summary>
		private void Event_Add_Click(Object sender, RoutedEventArgs e)
		{
			this.DataElement.Add();
			// The value writes below go to this new last row.
			this.DataElement.RowIndex = this.DataElement.Count - 1;
			this.DataElement.PageAppend();
			this.PageManager.PageIndex = this.PageManager.PageCount - 1;

			//for each managed data element on this data entity's page, we get the default value and we set it. 
			//we use the RowIndex of the first data element to determine which default value we're going to get. 
			string val = null;
			foreach (DataElement de in this.PageManager.ManagedElements)
			{
				// Column elements get a default for each of the PageSize rows of the new page,
				// other elements one at row 0; a null default leaves the value unchanged.
				if (de.IsColumn == true)
				{
					for(int rowIndex = 0; rowIndex < this.PageManager.PageSize; rowIndex++)
					{
						de.RowIndex = rowIndex;
						val = this.SchemeNode.WPFForm().Form_GetDefaultValue(de);
						if (val != null)
						{
							de.Value = val;
							de.IsDefaultValue = true;
							if (de.InternalListName != null)
							{
								// List-backed elements also store the display name of the default.
								de.SelectedListItem = dlm.GetDisplayNameColumn(de.InternalListName, val);
							}
						}
					}
				}
				else
				{
					de.RowIndex = 0;
					val = this.SchemeNode.WPFForm().Form_GetDefaultValue(de);
					if (val != null)
					{
						de.Value = val;
						de.IsDefaultValue = true;
						if (de.InternalListName != null)
						{
							de.SelectedListItem = dlm.GetDisplayNameColumn(de.InternalListName, val);
						}
					}
				}
			}

			string sNewItem = "";
			// The combo holds display names, and GetValueColumn maps the chosen one back to the
			// stored value.
			if (this.DataElement.InternalListName != null)
			{
				if (this.IsEmissionsEquipmentSources == true)
				{
					string selectedItem = (string)cb.SelectedItem;
					this.DataElement.Value = this.dlm.GetValueColumn(this.DataElement.InternalListName, selectedItem);
					this.DataElement.SelectedListItem = this.dlm.GetDisplayNameColumn(this.DataElement.InternalListName, this.DataElement.Value);
					sNewItem = selectedItem;
				}
				else if (this.IsFormFieldSourcedListSources == true)
				{
					string selectedItem = (string)cb.SelectedItem;
					this.DataElement.Value = this.dlm.GetValueColumn(this.DataElement.InternalListName, selectedItem);
					sNewItem = selectedItem;
					this.DataElement.SelectedListItem = selectedItem;
				}
				else
				{
					this.DataElement.Value = this.dlm.GetValueColumn(this.DataElement.InternalListName, (string)this.cb.SelectedItem);
					sNewItem = this.dlm.GetDisplayNameColumn(this.DataElement.InternalListName, this.DataElement.Value);
					// Ordinary lists store the root name as SelectedListItem, while the two
					// special kinds store the display name.
					this.DataElement.SelectedListItem = this.dlm.GetRootNameColumn(this.DataElement.InternalListName, this.DataElement.Value, true);
				}

				if (this.DataElementSecond != null)
				{
					// The paired element gains its own row, kept in step with the primary one so
					// that row i pairs with row i.
					this.DataElementSecond.Add();
					this.DataElementSecond.RowIndex = this.DataElementSecond.Count - 1;
					this.DataElementSecond.Value = this.dlm.GetValueColumn(this.DataElementSecond.InternalListName, (string)this.cbSecond.SelectedItem);
					sNewItem = sNewItem + " & " + this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
					this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
					this.DataElementSecond.SelectedListItem = this.dlm.GetRootNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value, true);
				}
			}
			else 
			{
				// Text inputs store the typed text as the value and the entry text as
				// SelectedListItem; with a pair the entry reads "first & second".
				this.DataElement.Value = this.tb.Text;
				sNewItem = this.tb.Text;
				if (this.DataElementSecond != null)
				{
					this.DataElement.Value = this.tb.Text;
					sNewItem = this.tb.Text;
					if (this.DataElementSecond != null)
					{
						this.DataElementSecond.Add();
						this.DataElementSecond.RowIndex = this.DataElementSecond.Count - 1;
						this.DataElementSecond.Value = this.tbSecond.Text;
						sNewItem = sNewItem + " & " + this.tbSecond.Text;
					}
				}
				this.DataElement.SelectedListItem = sNewItem;
			}

			// The new row counts as a user entry, not a default or a loaded value.
			this.DataElement.IsUserValue = true;
			this.DataElement.IsDefaultValue = false;
			this.DataElement.IsLoadedValue = false;
			if (this.DataElementSecond != null)
			{
				this.DataElementSecond.IsUserValue = true;
				this.DataElementSecond.IsDefaultValue = false;
				this.DataElementSecond.IsLoadedValue = false;
			}

			ListBoxItem lbi = new ListBoxItem();
			// The new row is the last one, so its index is Count - 1.
			lbi.Tag = this.DataElement.Count - 1;
			lbi.Content = sNewItem;
			this.lb.Items.Add(lbi);
			// The new item is selected, and the page index follows its row. Selecting it
			// also raises the list selection handler.
			this.lb.SelectedIndex = lb.Items.Count - 1;
			this.DataElement.PageManager.PageIndex = (int)lbi.Tag;

			// High-priority commands run before normal-priority ones, both triggered by this
			// element.
			CommandsProcessor.GetCommandProcessorSingleton().ProcessEventHighPriority(this.SchemeNode.DataElement, CommandEvents.High);
			CommandsProcessor.GetCommandProcessorSingleton().ProcessEventNormalPriority(this.SchemeNode.DataElement, CommandEvents.High);
			this.SchemeNode.WPFForm().Form_Perform_Validation();
			this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
			// After the commands run, any row still flagged as a default becomes a user value, as
			// in Delete.
			for (int k = 0; k < this.DataElement.Count; k++)
			{
				this.DataElement.RowIndex = k;
				if (this.DataElement.IsDefaultValue == true)
				{
					this.DataElement.IsDefaultValue = false;
					this.DataElement.IsUserValue = true;
				}
			}
			this.DisplayUserState();
		}

		/// <summary>
		/// Row of the current selection, set by Event_Listbox_SelectionChanged.
		/// </summary>
		public int EditViewIndex { get; set; }

		/// <summary>
		/// Moves the element to the selected row and the page manager to the matching page. Then,
		/// for every managed element, it resets RowIndex to 0, asks the element's control to
		/// refresh and enables the control when AllPredicatesSelected is true.
		/// </summary>
		private void Event_Listbox_SelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			if (this.lb.SelectedIndex > -1)
			{
				int index = (int)((ListBoxItem)this.lb.SelectedItem).Tag;
				if (this.DataElement != null && this.DataElementSecond == null)
				{
					this.DataElement.RowIndex = index;
					this.PageManager.PageIndex = index;
					this.EditViewIndex = index;
					// Each managed element's control must implement ABPDPageControllerInterface,
					// or the cast below throws InvalidCastException.
					foreach (DataElement elem in this.PageManager.ManagedElements)
					{
						elem.RowIndex = 0;
						((ABPDPageControllerInterface)elem.SchemeNode.Control).PageController_IndexUpdate();
						this.SetState(elem, elem.AllPredicatesSelected);
					}
					this.btnDelete.IsEnabled = true;
					this.btnCopy.IsEnabled = true;
				}

				if (this.DataElement != null && this.DataElementSecond != null)
				{
					this.DataElement.RowIndex = index;
					this.DataElementSecond.RowIndex = index;
					// Selecting a paired entry turns a loaded or default second value into a user
					// value.
					if (this.DataElementSecond.IsLoadedValue == true || this.DataElementSecond.IsDefaultValue == true)
					{
						this.DataElementSecond.IsDefaultValue = false;
						this.DataElementSecond.IsLoadedValue = false;
						this.DataElementSecond.IsUserValue = true;
					}
					this.PageManager.PageIndex = index;
					this.EditViewIndex = index;
					foreach (DataElement elem in this.PageManager.ManagedElements)
					{
						elem.RowIndex = 0;
						((ABPDPageControllerInterface)elem.SchemeNode.Control).PageController_IndexUpdate();
						this.SetState(elem, elem.AllPredicatesSelected);
					}
					this.btnDelete.IsEnabled = true;
					this.btnCopy.IsEnabled = true;
				}
				if (this.tb != null)
				{
					// Writing the entry into the text box raises Event_Textbox_TextChanged, so it
					// is revalidated, and Add is re-enabled when valid.
					this.tb.Text = ((ContentControl)(lb.SelectedItem)).Content.ToString();
				}
			}
		}

		/// <summary>
		/// Enables or disables the element's control by its type; nothing happens when the scheme
		/// node or control is null, and other control types use the general IsEnabled. For a radio
		/// button, each associated button is set, and the setting is carried to the combo box, text
		/// box and grid controls of the elements listed as its consequents; nested radio buttons
		/// are not followed.
		/// </summary>
		private void SetState(DataElement de, bool bNewState)
		{
			if (de.SchemeNode != null && de.SchemeNode.Control != null)
			{
				if (de.SchemeNode.Control is ABPDComboBox)
				{
					((ABPDComboBox)de.SchemeNode.Control).IsEnabled = bNewState;
				}
				else if (de.SchemeNode.Control is ABPDTextBox)
				{
					((ABPDTextBox)de.SchemeNode.Control).IsEnabled = bNewState;
				}
				else if (de.SchemeNode.Control is ABPDGridControl)
				{
					((ABPDGridControl)de.SchemeNode.Control).IsEnabled = bNewState;
				}
				else if (de.SchemeNode.Control is ABPDRadioButton)
				{
					foreach (ABPDRadioButton rbTemp in ((ABPDRadioButton)de.SchemeNode.Control).AssociatedButtons)
					{
						rbTemp.IsEnabled = bNewState;

						//need to cascade these values downward to data elements that are under the same radio button's control. 
						//this is an unlikely situation but we're doing it just to be safe. 
						foreach (List<DataElement> deCons in rbTemp.SchemeNode.DataElement.ConsequentElements.Values)
						{
							foreach (DataElement deTemp in deCons)
							{
								if (deTemp.SchemeNode.Control is ABPDComboBox)
								{
									((ABPDComboBox)deTemp.SchemeNode.Control).IsEnabled = bNewState;
								}
								else if (deTemp.SchemeNode.Control is ABPDTextBox)
								{
									((ABPDTextBox)deTemp.SchemeNode.Control).IsEnabled = bNewState;
								}
								else if (deTemp.SchemeNode.Control is ABPDGridControl)
								{
									((ABPDGridControl)deTemp.SchemeNode.Control).IsEnabled = bNewState;
								}
								else if (deTemp.SchemeNode.Control is ABPDRadioButton)
								{
									//do nothing right now, but we could extend here if needed.
								}
							}
						}
					}
				}
				else
				{
					de.SchemeNode.Control.IsEnabled = bNewState;
				}
			}
		}

		private void Event_Listbox_ToolTipOpening(object sender, ToolTipEventArgs e)
		{
			// The tooltip is built when it opens, from the tooltip manager for the form's project
			// locations.
			ApplicationABPD.TooltipManager tm = ApplicationABPD.TooltipManager.GetTooltipManager(this.SchemeNode.WPFForm().ABPDProjectNamesLocations);
			this.lb.ToolTip = tm.ConstructToolTip(this.SchemeNode, this);
		}

		/// <summary>
		/// On first display with no selection, selects the first entry, whose handler enables the
		/// managed controls, or disables them all when the list is empty.
		/// </summary>
		private void Event_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.lb.SelectedIndex == -1)
			{
				if (this.lb.Items.Count > 0)
				{
					this.lb.SelectedIndex = 0;
				}
				else
				{
					foreach (DataElement elem in this.PageManager.ManagedElements)
					{
						this.SetState(elem, false);
					}
				}
			}
		}

		#endregion CommandManagement

		/// <summary>
		/// The adornment covers the whole control, so the element, page and row arguments are
		/// ignored.
		/// </summary>
		public void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
		{
			this.dash.ABPDDisplayModifier_Add(a);
		}
		public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
		{
			this.dash.ABPDDisplayModifier_Remove(a);
		}
		public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
		{
			this.dash.ABPDDisplayModifier_Clear();
		}

		/// <summary>
		/// Called for list changes reported by the manager. When the changed list is the primary
		/// one, the combo is refilled and each row's SelectedListItem is set to its root name; the
		/// same is done for the secondary list. For any list name the list box is then rebuilt from
		/// the data, and an edit is reported to the form.
		/// </summary>
		public void UpdateDynamicLists(string sListNameArg)
		{
			if (this.DataElement.InternalListName == sListNameArg)
			{
				DataSet dsTemp = this.dlm.GetAllLists();
				if (dsTemp != null && (this.DataElement != null) && (this.DataElement.InternalListName != null) && dsTemp.Tables.Contains(this.DataElement.InternalListName))
				{
					this.cb.Items.Clear();

					foreach (DataRow dr in dsTemp.Tables[this.DataElement.InternalListName].Rows)
					{
						this.cb.Items.Add(dr["DisplayNameColumn"]);
					}
					for (int i = 0; i < this.DataElement.Count; i++)
					{
						this.DataElement.RowIndex = i;
						this.dlm.GetDisplayNameColumn(this.DataElement.InternalListName, this.DataElement.Value);
						this.DataElement.SelectedListItem = this.dlm.GetRootNameColumn(this.DataElement.InternalListName, this.DataElement.Value, true);
					}
				}
				int cursor = 0;
				foreach (ListBoxItem lbi in this.lb.Items)
				{
					this.DataElement.RowIndex = cursor++;
					lbi.Content = this.DataElement.SelectedListItem;
				}
			}
			if (this.DataElementSecond != null)
			{
				if (this.DataElementSecond.InternalListName == sListNameArg)
				{
					DataSet dsTemp = this.dlm.GetAllLists();
					if (dsTemp != null && (this.DataElementSecond != null) && (this.DataElementSecond.InternalListName != null) && dsTemp.Tables.Contains(this.DataElementSecond.InternalListName))
					{
						this.cbSecond.Items.Clear();

						foreach (DataRow dr in dsTemp.Tables[this.DataElementSecond.InternalListName].Rows)
						{
							this.cbSecond.Items.Add(dr["DisplayNameColumn"]);
						}

						for (int i = 0; i < this.DataElementSecond.Count; i++)
						{
							this.DataElementSecond.RowIndex = i;
							this.dlm.GetDisplayNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value);
							this.DataElementSecond.SelectedListItem = this.dlm.GetRootNameColumn(this.DataElementSecond.InternalListName, this.DataElementSecond.Value, true);
						}
					}
				}
			}

			this.lb.Items.Clear();
			LoadPageController();
			this.SchemeNode.WPFForm().Notification_EditOccurred(this.SchemeNode);
		}

		/// <summary>
		/// Setting a value through the command interface is not supported here and always returns
		/// false; the setters that follow have empty bodies.
		/// </summary>
		public bool CCISetValue(string sNewValue)
		{
			return false;
		}
		public void CCISetExclusionList(List<string> lstExclusions)
		{
		}
		public bool CCIIsEnabled()
		{
			return true;
		}
		public void CCISetToEnabled(DataElement de)
		{
		}
		public void CCISetToDisabled(DataElement de)
		{
		}
		public void CCISetSourceListDataElement(DataElement deTarget, DataElement deSourceList)
		{
		}
		public void CCISetMaximumNumberOfRows(string sMaximumNumberOfRows)
		{
		}
		public void CCISetMinimumNumberOfRows(string sMinimumNumberOfRows)
		{
		}
		/// <summary>
		/// Row count of the primary element; the getter after it returns the current page index,
		/// which follows the selected row.
		/// </summary>
		public int CCIGetNumberOfRows()
		{
			return this.DataElement.Count;
		}
		public int CCIGetCurrentIndex()
		{
			return this.DataElement.PageManager.PageIndex;
		}

		/// <summary>
		/// Empty here, as this control has nothing to refresh when a page changes.
		/// </summary>
		public void PageController_IndexUpdate()
		{

		}

		/// <summary>
		/// Only the field name "TextBoxFirst" is recognised, and each call turns on at most one
		/// flag; neither flag is ever cleared. Numeric and GreaterThanZero need separate calls, and
		/// GreaterThanZero alone has no effect.
		/// </summary>
		public void SetInputValidation(string sField, string sType)
		{
			if (sField == "TextBoxFirst")
			{
				if (sType == "Numeric")
				{
					this.TextBoxFirstNumeric = true;
				}
				if (sType == "GreaterThanZero")
				{
					this.TextBoxGreaterThanZero = true;
				}
			}
		}
	}
}
