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

namespace BelneLia.BatchPlus.Operations.Commands
{
    public class InputValidateOnlyPreviousSubSectionHasValue
    {
        public static List<DataElement> GetDataElementInSection(SchemeNode snSection) { throw null; }
    }
}
