/*
 * Binds every definition in the first group of a fixed shared parameter file to duct and duct
 * fitting categories of the active project. Execute opens a manual transaction, collects the two
 * categories and calls VytvoritProjektovyParametrZTXT. That method points the application's shared
 * parameter file at the fixed path, inserts instance bindings, then restores the previous path.
 * Family documents are skipped and still report success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ValroRia
{
    [Transaction(TransactionMode.Manual)]
    public class Command0 : IExternalCommand
    {
        /// <summary>
        /// Revit's entry point; delegates to the overload so the same logic can run with only a
        /// UIApplication.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Execute(commandData.Application);
        }

        public Result Execute(UIApplication uiapp)
        {
            try
            {
                Document doc = uiapp.ActiveUIDocument.Document;
                // A family document returns Succeeded without any changes.
                if (!doc.IsFamilyDocument)
                {
                    using (Transaction t = new Transaction(doc, "ParamBinding"))
                    {
                        t.Start();
                        CategorySet catSet = new CategorySet();
                        // First() throws if the category is absent; the outer catch then reports
                        // the command as failed.
                        Category cat = doc.Settings.Categories.Cast<Category>().ToList().Where(x => x.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves).First();
                        Category cat1 = doc.Settings.Categories.Cast<Category>().ToList().Where(x => x.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting).First();
                        catSet.Insert(cat);
                        catSet.Insert(cat1);
                        // Binding errors are shown to the user instead of failing the command, and
                        // the transaction is still committed with whatever bindings succeeded.
                        try
                        {
                            Command0.VytvoritProjektovyParametrZTXT(doc.Application, catSet, true);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace);
                        }
                        t.Commit();
                    }

                }
            }
            catch
            {
                // Any other exception, such as a missing category or no active document, ends in
                // Failed; disposing an uncommitted transaction rolls it back.
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// The inst argument is not read; every binding made here is an instance binding.
        /// </summary>
        public static bool VytvoritProjektovyParametrZTXT(Autodesk.Revit.ApplicationServices.Application app, CategorySet cats, bool inst)
        {
            // Only categories that accept bound parameters are kept, so from Execute this set
            // holds each of the two categories that allows binding.
            CategorySet currentCategories = new CategorySet();
            foreach (Category c in cats)
            {
                if (c.AllowsBoundParameters == true)
                {
                    currentCategories.Insert(c);
                }
            }

            // A narrower set holding only duct curves, used for definitions whose name contains
            // Distribution.
            CategorySet currentCategoriesFabPart = new CategorySet();
            foreach (Category c in cats)
            {
                if (c.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves && c.AllowsBoundParameters == true)
                {
                    currentCategoriesFabPart.Insert(c);
                }
            }

            // Saved so the finally block can restore the user's shared parameter file.
            string currentPath = app.SharedParametersFilename;
            string path = @"C:\ProgramData\Autodesk\ApplicationPlugins\ValroRia\Ixvelix_SharedParameters.txt";
            app.SharedParametersFilename = path;
            bool inserted = true;
            // The finally puts the setting back even when the file is missing or a binding throws.
            try
            {
                DefinitionFile definitionFile = app.OpenSharedParameterFile();
                foreach (ExternalDefinition extDef in definitionFile.Groups.FirstOrDefault().Definitions)
                {
                    // Contains already covers the exact match, so a name such as "Distribution
                    // Type" also gets the duct-only set and the fixed group.
                    if (extDef.Name.Contains("Distribution") || extDef.Name == "Distribution")
                    {
                        InstanceBinding gInst = app.Create.NewInstanceBinding(currentCategoriesFabPart);
                        // Builds a UIApplication from the application to reach the active
                        // document's parameter bindings.
                        if (new UIApplication(app).ActiveUIDocument.Document.ParameterBindings.Insert(extDef, gInst, (BuiltInParameterGroup)(-5000127)) == false)
                        {
                            inserted = false;
                        }
                        else
                        {
                            inserted = true;
                        }
                    }
                    else
                    {
                        InstanceBinding gInst = app.Create.NewInstanceBinding(currentCategories);
                        if (new UIApplication(app).ActiveUIDocument.Document.ParameterBindings.Insert(extDef, gInst, extDef.ParameterGroup) == false)
                        {
                            inserted = false;
                        }
                        else
                        {
                            inserted = true;
                        }
                    }
                }
            }
            finally
            {
                app.SharedParametersFilename = currentPath;
            }
            // Each Insert overwrites inserted, so the result is the outcome of the last definition
            // processed, or true when the group has none.
            return inserted;
        }
    }
}
