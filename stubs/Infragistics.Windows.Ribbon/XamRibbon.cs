using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbon : Control
    {
        public XamRibbon() { throw null; }
        public bool AutoHideEnabled { get; set; }
        public ApplicationMenu ApplicationMenu { get; set; }
        public ObservableCollection<ButtonTool> ToolsNotInRibbon { get { throw null; } }
        public QuickAccessToolbar QuickAccessToolbar { get { throw null; } }
        public ObservableCollection<RibbonTabItem> Tabs { get { throw null; } }
        public string Theme { get; set; }
    }
}
