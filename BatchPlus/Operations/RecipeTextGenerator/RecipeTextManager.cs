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
    public class RecipeTextManager
    {
        public static RecipeTextManager GetRecipeTextManagerSingleton(ABPDProjectNamesLocations pnl) { throw null; }
        public DataOperation DOP { get; set; }
        public string GetPureRecipeText() { throw null; }
        public void GetRecipe(out string sRecipe, out string sMaterialIDs) { throw null; }
        public List<RecipePart> GetRecipePartList(object o) { throw null; }
        public string CurrentString { get { throw null; } }
    }
}
