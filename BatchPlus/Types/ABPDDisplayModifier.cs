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
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.Types
{
    public interface ABPDDisplayModifier
    {
        void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex);
        void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex);
        void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex);
    }
}
