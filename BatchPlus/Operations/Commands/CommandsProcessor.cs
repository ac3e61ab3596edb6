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
    public class CommandsProcessor
    {
        public static CommandsProcessor GetCommandProcessorSingleton() { throw null; }
        public void CreateEventFunction(int nGroupTypeID, int nGroupIndex, DataElement de, TypeCommand tc, DataOperation dop, string sDataType) { throw null; }
        public void ProcessEventHighPriority(DataElement de, CommandEvents ce) { throw null; }
        public void ProcessEventNormalPriority(DataElement de, CommandEvents ce) { throw null; }
    }
}
