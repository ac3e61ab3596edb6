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
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Commands;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    public class EmissionManager
    {
        public static EmissionManager GetEmissionManager(ABPDProjectNamesLocations pnl) { throw null; }
        public List<DataElement> GetEmissionSourceDataElements(DataOperation dop) { throw null; }
        public bool CopyNonIdealParamtersInDop(DataOperation dop) { throw null; }
    }
}
