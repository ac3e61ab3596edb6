/*
 * Provides a small "+/-" button beside a field that opens a RangeEditor dialog for the field's
 * data element, on a row taken from the grid control or the field's command control. After the
 * dialog it reapplies that row, marks user values, validates the value, refreshes its own colour
 * and the text box adornments, then runs form validation. The foreground turns dark green when the
 * element has values and ranges, and gray otherwise. The tooltip text is built only when the
 * tooltip is about to open.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
		internal class ABPDRangeButton : Button, ABPDUnwinder
		{
            SchemeNode SchemeNode { get; set; }
            public ABPDGridControl ABPDGridControl { get; set; }
            
            /// <summary>
            /// The grid control may be null; the scheme node and its DataElement must be set,
            /// because UpdateDisplay reads them before the constructor returns.
            /// </summary>
            public ABPDRangeButton(SchemeNode sn, ABPDGridControl abpdgc)
			{
                SchemeNode = sn;
                ABPDGridControl = abpdgc;

				BorderBrush = Brushes.Transparent;
				Background = Brushes.Transparent;
				this.Content = "+/-";
				FontSize = 8;
				Foreground = Brushes.Gray;

				this.Click += new RoutedEventHandler(ABPDRangeButton_Click);
                GotFocus += new RoutedEventHandler(ABPDRangeButton_GotFocus);
                LostFocus += new RoutedEventHandler(ABPDRangeButton_LostFocus);
				// A non-null tooltip value is needed for WPF to raise ToolTipOpening, whose
				// handler replaces this placeholder with the range text.
				ToolTip = "";
				ToolTipOpening += new ToolTipEventHandler(ABPDRangeButton_ToolTipOpening);
				UpdateDisplay();
			}

            ~ABPDRangeButton()
            {
            }

            public void Unwind()
            {
                // The button leaves its parent only when that parent is a StackPanel; under any
                // other parent it stays in the tree.
                Panel panel = this.Parent as Panel;
                if (panel is StackPanel)
                    (this.Parent as StackPanel).Children.Remove(this);
                // A button left in the tree shows no tooltip once its node is dropped.
                ToolTipOpening -= new ToolTipEventHandler(ABPDRangeButton_ToolTipOpening);
                SchemeNode = null;
                ABPDGridControl = null;
            }
			
			private void ABPDRangeButton_ToolTipOpening(object sender, ToolTipEventArgs e)
			{
				ConstructToolTip();
			}

            void ABPDRangeButton_GotFocus(object sender, RoutedEventArgs e)
            {
                ABPDUitlities.Display_FocusState((Button)sender);
            }

            void ABPDRangeButton_LostFocus(object sender, RoutedEventArgs e)
            {
                ABPDUitlities.Display_NormalState((Button)sender);
            }

			public void ABPDRangeButton_Click(object sender, RoutedEventArgs e)
			{
				// Nothing happens without a node and data element, or when the element holds no
				// values (Count of 0).
				if(SchemeNode != null && SchemeNode.DataElement != null && SchemeNode.DataElement.Count > 0)
				{
					// Row choice: the grid's current row wins; otherwise the command control's
					// current index; otherwise row 0.
					int dataElementIndex = 0;
                    
                    if (ABPDGridControl != null)
                        dataElementIndex = ABPDGridControl.CurrentRowIndex;
                    else
					{
						ABPDCommandControlInterface iCommand = SchemeNode.Control as ABPDCommandControlInterface;
						if (iCommand != null)
							dataElementIndex = iCommand.CCIGetCurrentIndex();
					}

					SchemeNode.DataElement.RowIndex = dataElementIndex;

					RangeEditor rangeEditor = new RangeEditor(SchemeNode.DataElement, SchemeNode.WPFForm());
					rangeEditor.ShowDialog();

                    // Set again after the dialog closes, so the checks and validation below work
                    // on the row chosen above.
                    SchemeNode.DataElement.RowIndex = dataElementIndex;

					// Ensure all user values are set
					//
					if(SchemeNode.DataElement.IsUserValue && SchemeNode.Control is ABPDTextBox)
						((ABPDTextBox)SchemeNode.Control).SetUICuesUserValue();

					// There was a bug where a user would change the value of the data
					// and save it without losing field focus.  Therefore, if the
					// date was in error it was still saved.  
					//
					SchemeNode.DataElement.ValidateValue();

					// The button colour is refreshed before the text box adornments and the
					// form-wide validation, so all three reflect the validated value.
					UpdateDisplay();
					ABPDTextBox textBox = SchemeNode.Control as ABPDTextBox;
					if (textBox != null)
						textBox.UpdateAndDisplayAdornments();

                    SchemeNode.WPFForm().Form_Perform_Validation();    
				}
			}

            /// <summary>
            /// Requires SchemeNode and its DataElement to be set; green needs both at least one
            /// value and at least one range.
            /// </summary>
            public void UpdateDisplay()
            {
                if (SchemeNode.DataElement.Count > 0 && SchemeNode.DataElement.Ranges.Count > 0)
                    Foreground = Brushes.DarkGreen;
                else
                    Foreground = Brushes.Gray;
            }
			
			/// <summary>
			/// Starts from the "No Ranges Specified." text and moves the element to the command
			/// control's current row, if there is one. It then concatenates each range's ToString,
			/// adding a newline after every range only when there are two or more. Two ranges give
			/// "r1\nr2\n", and one gives "r1".
			/// </summary>
			private void ConstructToolTip()
			{
				ToolTip = "No Ranges Specified.";		
				
				if (SchemeNode.Control is ABPDCommandControlInterface iCommand)
					SchemeNode.DataElement.RowIndex = iCommand.CCIGetCurrentIndex();

				if(SchemeNode.DataElement.Count > 0 && SchemeNode.DataElement.Ranges.Count > 0)
				{
					bool multipleRanges = false;
					if(SchemeNode.DataElement.Ranges.Count > 1)
						multipleRanges = true;

					string toolTip = "";
					foreach(BPRange range in SchemeNode.DataElement.Ranges.Values)
					{
						toolTip += range.ToString();
						if(multipleRanges)
							toolTip += "\n";
					}
					ToolTip = toolTip;
				}
			}
		}
}
