/*
 * Marks form fields with shared WPF drop-shadow effects and their animations, and keeps queues of
 * the elements showing a timed glow. The search, expand/collapse, find-error and find-warning
 * displays each set a shared effect, start its blur-radius animation and enqueue the element. When
 * that animation completes, the matching handler empties its queue, removing the glow or replacing
 * it with the steady error or warning state. The two navigation helpers walk a node's parent chain
 * to open the enclosing groups and expanders before scrolling the control into view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.Operations.Calculations;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.BatchOperationAccess;
using BPGeneralTypes = BelneLia.Plus.Types;
using ABPDDAL = BelneLia.BatchPlus.DAL;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    /// <summary>
    /// Static helpers that set and animate the glow effect used to mark focus, search
    /// hits, errors and warnings on form controls.
    /// </summary>
    public static class ABPDUitlities
    {
        ///////////////////////
        #region Effects

        static Queue<UIElement> qGlowSize = new Queue<UIElement>();
        /// <summary>
        /// Each queue pairs with one animation: qGlowSize with daGlowSize, this one with
        /// daGlowSizeError and the next with daGlowSizeWarning. Elements wait in it until that
        /// animation's Completed handler empties it.
        /// </summary>
        static Queue<UIElement> qGlowSizeError = new Queue<UIElement>();
        static Queue<UIElement> qGlowSizeWarning = new Queue<UIElement>();

        /// <summary>
        /// Sets up the three timed animations once. Each auto-reverses and repeats until its total
        /// time runs out, three seconds for the search glow and one second for find-error and
        /// find-warning, and then raises Completed.
        /// </summary>
        static ABPDUitlities()
        {
            ABPDMediaResources.daGlowSize.AutoReverse = true;
            ABPDMediaResources.daGlowSize.RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(3));
            ABPDMediaResources.daGlowSize.Completed += new EventHandler(daGlowSize_Completed);

            ABPDMediaResources.daGlowSizeError.AutoReverse = true;
            ABPDMediaResources.daGlowSizeError.RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(1));
            ABPDMediaResources.daGlowSizeError.Completed += new EventHandler(daGlowSizeError_Completed);

            ABPDMediaResources.daGlowSizeWarning.AutoReverse = true;
            ABPDMediaResources.daGlowSizeWarning.RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(1));
            ABPDMediaResources.daGlowSizeWarning.Completed += new EventHandler(daGlowSizeWarning_Completed);
        }

        static void daGlowSizeWarning_Completed(Object sender, EventArgs e)
        {
            // Each waiting element loses its pulsing glow and takes the steady warning glow.
            while (qGlowSizeWarning.Count > 0)
            {
                UIElement uie = qGlowSizeWarning.Dequeue();
                uie.Effect = null;

                Display_WarningState(uie);
            }
        }

        /// <summary>
        /// After the error pulse, each element gets the steady error glow, and a text box or combo
        /// box also gets keyboard focus on its inner control; with several queued, the last one
        /// dequeued keeps the focus.
        /// </summary>
        static void daGlowSizeError_Completed(Object sender, EventArgs e)
        {
            UIElement uie = null;
            while (qGlowSizeError.Count > 0)
            {
                uie = qGlowSizeError.Dequeue();
                uie.Effect = null;

                Display_ErrorState(uie);

                ABPDTextBox abpdTextBox = uie as ABPDTextBox;
                if (abpdTextBox != null) { abpdTextBox.CoreControl.Focus(); }
                else
                {
                    ABPDComboBox abpdComboBox = uie as ABPDComboBox;
                    if (abpdComboBox != null) { abpdComboBox.CoreControl.Focus(); }
                }
            }
        }

        static void daGlowSize_Completed(Object sender, EventArgs e)
        {
            while (qGlowSize.Count > 0)
            {
                UIElement uie = qGlowSize.Dequeue();
                uie.Effect = null;
            }
        }

        /// <summary>
        /// Focuses the form only when the node has a control, then collects each ABPDExpander from
        /// the node up to the root. Popping the stack opens the outermost expander first: for a
        /// field in section S inside page P, S is pushed before P, so P opens, then S. The control
        /// is then scrolled into view if it is a FrameworkElement.
        /// </summary>
        public static void ExpandAndBringIntoView(SchemeNode snStart)
        {
            Stack<ABPDExpander> stabpdExpandersFound = new Stack<ABPDExpander>();

            SchemeNode sn = snStart;

            if (snStart.Control != null) { snStart.WPFForm().Focus(); }

            while (sn != null)
            {
                if (sn.Control is ABPDExpander) { stabpdExpandersFound.Push(((ABPDExpander)sn.Control)); }
                sn = sn.Parent;
            }

            while (stabpdExpandersFound.Count > 0) { stabpdExpandersFound.Pop().IsExpanded = true; }

            FrameworkElement fe = snStart.Control as FrameworkElement;
            if (fe != null) { fe.BringIntoView(); }
        }

        /// <summary>
        /// Restores the collapsed groups around a node, then expands its sections and scrolls it
        /// into view. Ancestors are walked from the field upward, so the stack yields the outermost
        /// collapsed group first; groups are restored from the outside in.
        /// </summary>
        public static void RestoreExpandAndBringIntoView(SchemeNode snStart)
        {
            Stack<ABPDGroupProxy> stackgroupProxies = new Stack<ABPDGroupProxy>();
            for (SchemeNode snParent = snStart; snParent != null; snParent = snParent.Parent)
            {
                ABPDConvertableConfigurableGroupBox gbParent = snParent.Control as ABPDConvertableConfigurableGroupBox;
                if (null != gbParent && gbParent.IsCollapsed)
                {
                    stackgroupProxies.Push(gbParent.ABPDGroupProxy);
                }
            }

            while (stackgroupProxies.Count > 0)
            {
                stackgroupProxies.Pop().Event_CollapsedRestore_Click(null, null);
            }

            ExpandAndBringIntoView(snStart);
        }

        /// <summary>
        /// Clears whatever effect the element has.
        /// </summary>
        public static void Display_NormalState(UIElement uie)
        {
            uie.Effect = null;
        }

        public static void Display_FocusState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeFocus;
        }



        public static void Display_FindWarningState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeLocateWarning;
            ABPDMediaResources.ogbeLocateWarning.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowSizeWarning);

            qGlowSizeWarning.Enqueue(uie);
        }

        public static void Display_FindErrorState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeLocateError;
            ABPDMediaResources.ogbeLocateError.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowSizeError);

            qGlowSizeError.Enqueue(uie);
        }

        public static void Display_SearchState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeSearch;
            ABPDMediaResources.ogbeSearch.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowSize);

            qGlowSize.Enqueue(uie);
        }

        /// <summary>
        /// Unlike the find variants, the steady error and warning glows are not queued, so they
        /// stay until another Display_ call replaces or clears the effect.
        /// </summary>
        public static void Display_ErrorState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeError;

            ABPDMediaResources.ogbeError.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowError);
        }

        public static void Display_WarningState(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeWarning;

            ABPDMediaResources.ogbeWarning.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowWarning);
        }

        /// <summary>
        /// Shares the search animation and queue, so daGlowSize_Completed removes this glow
        /// together with any search glow.
        /// </summary>
        public static void Display_ExpandingCollapsing(UIElement uie)
        {
            uie.Effect = ABPDMediaResources.ogbeExpandCollapse;
            ABPDMediaResources.ogbeExpandCollapse.BeginAnimation(DropShadowEffect.BlurRadiusProperty, ABPDMediaResources.daGlowSize);

            qGlowSize.Enqueue(uie);
        }
        #endregion
    }
}
