/*
 * Checks the command line, loads the step's operation data, builds a WPF Application and runs the
 * operations editor form on it, then writes the form's result to the console. The exit code is 2
 * for a wrong argument count or a step ID that is not a number, 1 for a missing folder or step,
 * and 0 once the editor has returned, whether or not anything was saved.
 */
using System;
using System.IO;
using System.Windows;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.UserInterface;
using BelneLia.BatchPlus.Types;

namespace OperationsHost
{
    /// <summary>
    /// The application's part of the editor: opens one step of a project folder in the operations
    /// editor and prints the recipe text that the editor returns on a saved close.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF creates its windows and controls only on a single-threaded apartment thread; without
        /// this attribute, building the Application or the form throws.
        /// </summary>
        [STAThread]
        public static int Main(string[] asArgs)
        {
            if (asArgs.Length != 2)
            {
                Console.WriteLine("Usage: OperationsHost <project folder> <step ID>");
                return 2;
            }
            if (!Directory.Exists(asArgs[0]))
            {
                Console.WriteLine("The project folder " + asArgs[0] + " does not exist.");
                return 1;
            }
            long lStepID;
            if (!long.TryParse(asArgs[1], out lStepID))
            {
                Console.WriteLine("The step ID " + asArgs[1] + " is not a number.");
                return 2;
            }

            // The full path fixes a relative folder argument against the current directory before
            // the project object keeps it.
            ABPDProjectNamesLocations pnl = new ABPDProjectNamesLocations(Path.GetFullPath(asArgs[0]));
            DataOperation dop = OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataOperation(pnl, lStepID);
            if (dop == null)
            {
                Console.WriteLine("The project has no step " + lStepID + ".");
                return 1;
            }

            Application app = new Application();
            // The default, OnLastWindowClose, would shut the Application down when the editor's
            // last window closes; with OnExplicitShutdown only an explicit Shutdown call ends it.
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            ClientWPFForm cwpff = new ClientWPFForm(dop, pnl, lStepID);
            cwpff.Form_Initialize(new SchemeNode());
            string sRecipe = cwpff.Form_Edit(false);
            // Null is how Form_Edit reports that nothing was saved, and it still ends with exit
            // code 0.
            if (sRecipe == null)
            {
                Console.WriteLine("Nothing was saved.");
            }
            else
            {
                Console.WriteLine(sRecipe);
            }
            return 0;
        }
    }
}
