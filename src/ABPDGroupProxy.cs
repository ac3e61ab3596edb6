/*
 * Acts as a flat button standing in for a collapsed group box. Its caption is the box's selection
 * name or, failing that, its scheme node name, and its tooltip lists the node's contents by
 * walking the scheme tree. Clicking shows the group box again; unless that box is already the
 * active expanded one, it is expanded and this button removes itself from its panel. Unwind passes
 * release on to the group box and then drops the reference.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public class ABPDGroupProxy : Button, ABPDUnwinder
	{
private ABPDConvertableConfigurableGroupBox gbProxy;

public ABPDGroupProxy(ABPDConvertableConfigurableGroupBox gb)
{
    BorderBrush = Brushes.Transparent;
    Foreground = ABPDMediaResources.scbBorderLightHalfOpacity;
    
    gbProxy = gb;
    Content = gb.SelectionName;
    // Content comes from SelectionName first, so the node name is used only when that is null.
    if (Content == null)
        Content = gbProxy.SchemeNode.Name;

    string sToolTipContent = gbProxy.SchemeNode.Name + " Contains:";
    foreach (SchemeNode snChild in gbProxy.SchemeNode.Children)
        sToolTipContent += RecurseSchemeNodes(snChild);
    ToolTip = sToolTipContent;

    Click += new RoutedEventHandler(Event_CollapsedRestore_Click);
}

/// <summary>
/// Returns one newline-prefixed line per element: a label appears by name, and any other element
/// appears as a bracketed display name looked up from its data element key, or as its node name
/// when there is no data element. Set nodes add only their children, Group nodes add a heading and
/// then their children, and other or empty types add nothing. For a Group "A" holding a Label "L",
/// the result is "\nGroup: A\nL".
/// </summary>
private string RecurseSchemeNodes(SchemeNode snParent)
{
    if (snParent == null || string.IsNullOrEmpty(snParent.Type)) return string.Empty;

    string sReturn = "";
    if (snParent.Type.StartsWith("Element"))
    {
        if (snParent.Type.EndsWith("Label"))
            sReturn +=  "\n" + snParent.Name;
        else
        {
            if(snParent.DataElement != null)
                sReturn += "\n[" + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementDisplayName(snParent.DataElement.Key.EncodedKey) + "]";
            else
                sReturn += "\n[" + snParent.Name + "]";
        }
    }
    else if (snParent.Type.StartsWith("Set"))
    {
        foreach (SchemeNode snChild in snParent.Children)
            sReturn += RecurseSchemeNodes(snChild);
    }
    else if (snParent.Type.StartsWith("Group"))
    {
        // The group heading is added once, before its children.
        sReturn += "\nGroup: " + snParent.Name;  
        foreach (SchemeNode snChild in snParent.Children)
            sReturn += RecurseSchemeNodes(snChild);
    }

    return sReturn;
}

public void Event_CollapsedRestore_Click(object sender, RoutedEventArgs e)
{
    gbProxy.Visibility = Visibility.Visible;
    // With no active group, this one becomes active, expands with animation, and the proxy leaves
    // its panel. When another group is active, this one expands without animation. When this group
    // is itself the active one, it is only made visible and the proxy stays.
    if (null == ABPDConvertableConfigurableGroupBox.ABPDActiveExpandCollapse)
    {
        ABPDConvertableConfigurableGroupBox.ABPDActiveExpandCollapse = gbProxy;
        gbProxy.PerformExpanse();

        ((Panel)Parent).Children.Remove(this);
        return;
    }

    if (gbProxy != ABPDConvertableConfigurableGroupBox.ABPDActiveExpandCollapse)
    {
        gbProxy.PerformNoAnimationExpanse();
        ((Panel)Parent).Children.Remove(this);
    }
    return;
}

public void Unwind()
{
    if(null != gbProxy)
        gbProxy.Unwind();

    // Cleared after the group box unwinds, so a second Unwind does nothing.
    gbProxy = null;
}
	}
}
