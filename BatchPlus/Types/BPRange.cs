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
    public class BPRange
    {
        public BPRange(long lGroupTypeID, long lSubgroupIndex, long lDataElementTypeID) { throw null; }
        public string RangeName { get; set; }
        public int RangeNameID { get; set; }
        public long RangeFormat { get; set; }
        public double LowValue { get; set; }
        public double HighValue { get; set; }
        public string LowUOM { get; set; }
        public string HighUOM { get; set; }
        public override string ToString() { throw null; }
    }
}
