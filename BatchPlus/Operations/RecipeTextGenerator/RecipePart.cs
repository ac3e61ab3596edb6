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

namespace BelneLia.BatchPlus.Operations.RecipeTextGenerator
{
    public class RecipePart
    {
        public string sPretext;
        public string sValue;
        public Key KeyofValue;
        public string sUOM;
        public Key KeyofUOM;
        public string[] sRangeText;
        public string sPosttext;
        public int nRowIndex;
        public int nPageIndex;
    }
}
