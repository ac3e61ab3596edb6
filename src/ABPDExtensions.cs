/*
 * Extension methods that reach objects around a scheme node by casting. The node's owner is taken
 * either as the WPF form or as the control container, and its section header as an expander whose
 * groups container is returned. If the owner or header has another type, the cast throws.
 */
using ResourceDialogs = BelneLia.Platform.ResourceDialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelneLia.Platform.ResourceDialogs.wpf.ConfigUI;

using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Layout = BelneLia.BatchPlus.Operations.Configuration.Layout;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    public static class ABPDExtensions
    {
        public static ClientWPFForm WPFForm(this SchemeNode sn)
        {
            return (ClientWPFForm)sn.Owner;
        }
        public static ABPDSchemeNodeOwnerInterface ABPDControlContainer(this SchemeNode sn)
        {
            return (ABPDSchemeNodeOwnerInterface)sn.Owner;
        }

        public static ABPDConvertableConfigurableGroupBox ABPDExpanderGroupsContainer(this SchemeNode sn)
        {
            return ((ABPDExpander)sn.SectionHeader).GroupsContainer;
        }

    }
}
