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
    public class StreamManager
    {
        public static void StepDatabaseUpdated(ABPDProjectNamesLocations pnl, long lStepID) { throw null; }
        public static StreamManager GetStreamManager(DataOperation dop) { throw null; }
        public List<string> StreamNames { get { throw null; } }
        public bool Exists(string sName) { throw null; }
        public bool AddStream(string sName) { throw null; }
        public bool DeleteStream(string sName) { throw null; }
        public bool RenameStream(string sOldName, string sNewName) { throw null; }
        public bool IsStreamUsed(string sName, out long? lStreamLinkageID) { throw null; }
        public bool IsStreamDefinedInOtherOperation(string sName) { throw null; }
    }
}
