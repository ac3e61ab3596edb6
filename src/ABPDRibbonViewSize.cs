/*
 * Builds a ribbon panel with two sliders: one for the recipe text font size and one for the form
 * scale. Both start from configured values. Each slider change updates its label and notifies the
 * form. The font size is sent to the form once while the panel is built, but the form scale is
 * not. Each handler is attached after its slider's first value is set, so setting that first value
 * does not raise a change.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Infragistics.Windows.Ribbon;

namespace BelneLia.BatchPlus.Operations.UserInterface {
    /// <summary>
    /// Shows the two sliders side by side, each with a label above it.
    /// </summary>
    public class ABPDRibbonViewSize : Border, ABPDUnwinder {

        ClientWPFForm ouicwpff;
        private DataOperation DOP { get; set; }

        private OperationsPropertiesManager opm = OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton();

        Label lblRecipeViewSize = new Label();
        Label lblFormViewSize = new Label();

        public ABPDRibbonViewSize (ClientWPFForm form) {

            ouicwpff = form;

            Slider sldrRTViewSize = new Slider();
            // The font size can range from 7 to 70 points.
            sldrRTViewSize.Minimum = 7;
            sldrRTViewSize.Maximum = 70;
            sldrRTViewSize.SmallChange = 1;
            sldrRTViewSize.LargeChange = 5;

                string sValue = ConfiguratorManager.GetConfiguratorCoreSingleton().RecipeTextSize;

                // The default is 16. A configured RecipeTextSize that is neither null nor ""
                // replaces it, so "20" gives 20.
                sldrRTViewSize.Value = 16;

                if (sValue != null) {
                    if (sValue != "")
                        sldrRTViewSize.Value = System.Convert.ToDouble(sValue, LanguageManager.CultureInfoInternal);
                }

                // Sends the starting size to the form, so the recipe text matches the slider from
                // the start.
                ouicwpff.Notification_RecipeTextEditor_ViewSizeChange(sldrRTViewSize.Value);

            sldrRTViewSize.TickFrequency = 5;
            lblRecipeViewSize.Content = "Recipe Font Size: " + sldrRTViewSize.Value.ToString("F0");

            // Attached after the starting value is set, so that assignment raises no notification.
            sldrRTViewSize.ValueChanged += Event_RecipeText_ValueChanged;

            //
            // Form View Size
            //


            Slider sldrFormViewSize = new Slider();
            sldrFormViewSize.Minimum = 0;
            sldrFormViewSize.Maximum = 1;
            sldrFormViewSize.SmallChange = 0.01;
            sldrFormViewSize.LargeChange = 0.05;
            sldrFormViewSize.TickFrequency = 0.05;

            // FormScale is stored as a multiplier, but the slider shows the amount above 1. For
            // example, "1.25" gives 0.25 and the label "Form Scale: 25%".
            sValue = ConfiguratorManager.GetConfiguratorCoreSingleton().FormScale;

            // With no configured scale the slider starts at 0, which is shown as 0%.
            double dFormScale = 0;

            lblFormViewSize.Content ="Form Scale: 0%";

            if (sValue != null) {
                if (sValue != "") {

                    dFormScale = System.Convert.ToDouble(sValue, LanguageManager.CultureInfoInternal);
                    dFormScale--;

                    lblFormViewSize.Content = "Form Scale: " + (dFormScale * 100).ToString("F0", LanguageManager.CultureInfoInternal) + "%";
                }
            }

            sldrFormViewSize.Value = dFormScale;
            // Attached after the starting value is set, so the form is not told about the
            // configured scale here.
            sldrFormViewSize.ValueChanged += Event_FormView_ValueChanged;


            //
            // Pane Text Viewer Size
            //

            StackPanel sp1 = new StackPanel();
            sp1.Orientation = Orientation.Vertical;
            sp1.Children.Add(lblRecipeViewSize);
            sp1.Children.Add(sldrRTViewSize);

            //
            // Form View Size
            //

            StackPanel sp2 = new StackPanel();
            sp2.Orientation = Orientation.Vertical;
            sp2.Children.Add(lblFormViewSize);
            sp2.Children.Add(sldrFormViewSize);

            //
            // Assemble View Size Capabilities
            //

            StackPanel spAllViewCapabilities = new StackPanel();
            spAllViewCapabilities.Orientation = Orientation.Horizontal;
            spAllViewCapabilities.Children.Add(sp1);
            spAllViewCapabilities.Children.Add(sp2);
            
            Child = spAllViewCapabilities;
            BorderBrush = ABPDMediaResources.scbBorder;
        }

        private void Event_RecipeText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            lblRecipeViewSize.Content = "Recipe Font Size: " + e.NewValue.ToString("F0", LanguageManager.CultureInfoInternal);
            ouicwpff.Notification_RecipeTextEditor_ViewSizeChange(e.NewValue);
        }

        private void Event_FormView_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Turns the slider offset back into a multiplier. For example, 0.25 becomes a scale of
            // 1.25 with the label "25%".
            double dFormScale = 1 + e.NewValue;
            double dPercent = e.NewValue * 100;

            lblFormViewSize.Content = "Form Scale: " + dPercent.ToString("F0", LanguageManager.CultureInfoInternal) + "%";
            ouicwpff.Notification_Form_ViewScaleChange(dFormScale);
        }
        /// <summary>
        /// Drops the references to the data operation and the form.
        /// </summary>
        public void Unwind() {
            DOP = null;
            ouicwpff = null;
        }
    }
}
