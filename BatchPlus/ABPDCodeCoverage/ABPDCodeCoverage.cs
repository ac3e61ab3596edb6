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

namespace BelneLia.ABPDCodeCoverage
{
    public class ABPDCodeCoverage
    {
        public static ABPDCodeCoverage GetABPDCodeCoverage(Type t) { throw null; }
        public void LogMethodCall(MethodBase mb) { throw null; }
    }
}
