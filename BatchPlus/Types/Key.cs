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
    public class Key
    {
        public Key() { throw null; }
        public Key(ulong ulEncodedKey) { throw null; }
        public ulong EncodedKey { get { throw null; } }
        public ulong EncodedKeySegmentType { get { throw null; } }
        public int OperationTypeID { get; set; }
        public int DataElementTypeID { get; set; }
        public int GroupTypeID { get; set; }
        public int GroupIndex { get; set; }
        public int SubgroupIndex { get; }
        public string Type { get; set; }
        public string CalculateHelpTopicID(out ulong ulHelpFileID) { throw null; }
    }
}
