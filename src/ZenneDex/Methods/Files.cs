/*
 * Static helpers used across the add-in: path string helpers, deleting and copying files with
 * boolean results instead of exceptions, Windows Forms open and save dialogs, a
 * save-before-continuing prompt for a Revit document, and a family of GetAllOfClass overloads that
 * wrap FilteredElementCollector. The file helpers report failure by returning false, and the
 * dialog helpers return an empty string when the user cancels, so callers must check results
 * rather than catch exceptions. Every collector overload except the one taking a view, a category
 * and an instance flag returns a lazy sequence that queries the document when enumerated.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace ZenneDex.Methods
{
    public static class Files
    {
        /// <summary>
        /// Returns the text after the last backslash, or after the last forward slash if there is
        /// no backslash; backslash wins, so "C:\a/b.txt" gives "a/b.txt", and a path ending in a
        /// separator gives an empty string.
        /// </summary>
        public static string GetFileNameEx(this string path)
        {
            if (path.Contains("\\"))
            {
                return path.Split(new[] { '\\' }).LastOrDefault();
            }
            else if (path.Contains("/"))
            {
                return path.Split(new[] { '/' }).LastOrDefault();
            }
            return path;
        }
        /// <summary>
        /// True means no file remains at path: either none existed or the delete succeeded; false
        /// only when File.Delete threw, for example on a locked or read-only file.
        /// </summary>
        public static bool DeleteIfExist(string path)
        {
            bool result;
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                    result = true;
                }
                catch
                {
                    result = false;
                }
            }
            else
            {
                return true;
            }
            return result;
        }
        /// <summary>
        /// Best-effort variant: each existing file is deleted independently and failures are
        /// ignored, so the caller gets no sign that any file survived.
        /// </summary>
        public static void DeleteIfExist(List<string> paths)
        {
            foreach (string path in paths)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// The target is cleared first because File.Copy without overwrite throws when the
        /// destination exists; returns false if the target could not be removed or the copy itself
        /// failed.
        /// </summary>
        public static bool DeleteAndCopy(string path, string newPath)
        {
            try
            {
                if (DeleteIfExist(newPath))
                {
                    try
                    {
                        File.Copy(path, newPath);

                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the chosen file path, or an empty string on cancel; an empty or missing
        /// initialDirectory falls back to the user's Documents folder.
        /// </summary>
        public static string AskForExistingFilePath(string filter, string initialDirectory)
        {
            string result = "";
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                AutoUpgradeEnabled = false,
            };
            if (initialDirectory != "" && Directory.Exists(initialDirectory))
            {
                openFileDialog.InitialDirectory = initialDirectory;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (filter != "")
            {
                try
                {
                    // The Filter setter throws on a malformed filter string, in which case the
                    // dialog shows all files.
                    openFileDialog.Filter = filter;
                }
                catch
                {
                    openFileDialog.Filter = "All files (*.*)|*.*";
                }
            }
            else
            {
                openFileDialog.Filter = "All files (*.*)|*.*";
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                result = openFileDialog.FileName;
            }
            return result;
        }
        /// <summary>
        /// Same fallbacks as AskForExistingFilePath; initialFileName pre-fills the name box.
        /// </summary>
        public static string AskForSaveFilePath(string filter, string initialFileName, string initialDirectory)
        {
            string result = "";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = initialFileName;

            if (initialDirectory != "" && Directory.Exists(initialDirectory))
            {
                saveFileDialog.InitialDirectory = initialDirectory;
            }
            else
            {
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (filter != "")
            {
                try
                {
                    saveFileDialog.Filter = filter;
                }
                catch
                {
                    saveFileDialog.Filter = "All files (*.*)|*.*";
                }
            }
            else
            {
                saveFileDialog.Filter = "All files (*.*)|*.*";
            }

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                result = saveFileDialog.FileName;
            }
            return result;
        }
        /// <summary>
        /// Returns false when the user cancels or saving throws, and true otherwise, including when
        /// they answer No or close the folder browser without choosing, in which cases nothing is
        /// saved.
        /// </summary>
        public static bool SaveProjectDialog(Document doc, string title, string messageText)
        {
            try
            {
                MessageBoxResult answer = System.Windows.MessageBox.Show(messageText, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    // Documents already backed by a file are saved in place; unsaved ones are
                    // saved as the chosen folder plus doc.Title with .rvt appended, so a title
                    // Project1 becomes Project1.rvt, overwriting any file of that name.
                    if (!string.IsNullOrEmpty(doc.PathName) && File.Exists(doc.PathName))
                    {
                        // save
                        SaveOptions opt = new SaveOptions();
                        doc.Save(opt);
                    }
                    else
                    {
                        var folderBrowserDialog = new FolderBrowserDialog();
                        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                        {
                            // save as
                            string path = Path.Combine(folderBrowserDialog.SelectedPath, doc.Title);
                            if (!path.EndsWith(".rvt"))
                            {
                                path = path + ".rvt";
                            }
                            SaveAsOptions opt = new SaveAsOptions();
                            opt.OverwriteExistingFile = true;
                            doc.SaveAs(path, opt);
                        }
                    }
                }
                else if (answer == MessageBoxResult.Cancel)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// OfClass narrows the collector to the given type and OfType&lt;T&gt; then casts each
        /// element, so callers get typed results without manual casts.
        /// </summary>
        public static IEnumerable<T> GetAllOfClass<T>(this Autodesk.Revit.DB.Document doc) where T : class
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T))
                .OfType<T>();
        }
        public static IEnumerable<T> GetAllOfClass<T>(this Autodesk.Revit.DB.Document doc, BuiltInCategory bic, ElementFilter ef) where T : class
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T))
                .OfCategory(bic)
                .WherePasses(ef)
                .OfType<T>();
        }
        public static IEnumerable<T> GetAllOfClass<T>(this Autodesk.Revit.DB.Document doc, BuiltInCategory bic) where T : class
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T))
                .OfCategory(bic)
                .OfType<T>();
        }
        /// <summary>
        /// instance picks between placed elements (true) and element types (false) of the category,
        /// further narrowed by ef.
        /// </summary>
        public static IEnumerable<Element> GetAllOfClass(this Autodesk.Revit.DB.Document doc, BuiltInCategory bic, ElementFilter ef, bool instance)
        {
            if (instance)
            {
                return new FilteredElementCollector(doc)
                .OfCategory(bic)
                .WhereElementIsNotElementType()
                .WherePasses(ef)
                .OfType<Element>();
            }
            else
            {
                return new FilteredElementCollector(doc)
                .OfCategory(bic)
                .WhereElementIsElementType()
                .WherePasses(ef)
                .OfType<Element>();
            }
        }
        /// <summary>
        /// A view id limits results to elements visible in that view.
        /// </summary>
        public static IEnumerable<Element> GetAllOfClass(this Autodesk.Revit.DB.Document doc, ElementId viewId, ElementFilter ef)
        {
            return new FilteredElementCollector(doc, viewId)
               .WherePasses(ef)
               .OfType<Element>();
        }
        public static IEnumerable<Element> GetAllOfClass(this Autodesk.Revit.DB.Document doc, BuiltInCategory bic, bool instance)
        {
            if (instance)
            {
                return new FilteredElementCollector(doc)
                .OfCategory(bic)
                .WhereElementIsNotElementType()
                .OfType<Element>();
            }
            else
            {
                return new FilteredElementCollector(doc)
                .OfCategory(bic)
                .WhereElementIsElementType()
                .OfType<Element>();
            }
        }
        /// <summary>
        /// Unlike the other overloads, ToElements runs the query now and returns a list, so later
        /// model changes are not reflected in the result.
        /// </summary>
        public static IEnumerable<Element> GetAllOfClass(this Autodesk.Revit.DB.Document doc, ElementId viewId, BuiltInCategory bic, bool instance)
        {
            if (instance)
            {
                return new FilteredElementCollector(doc, viewId)
                .OfCategory(bic)
                .WhereElementIsNotElementType()
                .ToElements();
            }
            else
            {
                return new FilteredElementCollector(doc, viewId)
                .OfCategory(bic)
                .WhereElementIsElementType()
                .ToElements();
            }
        }
        public static IEnumerable<T> GetAllOfClass<T>(this Autodesk.Revit.DB.Document doc, ElementId viewId, BuiltInCategory bic) where T : class
        {
            return new FilteredElementCollector(doc, viewId)
                .OfCategory(bic)
                .OfClass(typeof(T))
                .OfType<T>();
        }
        public static IEnumerable<T> GetAllOfClass<T>(this Autodesk.Revit.DB.Document doc, ElementId viewId) where T : class
        {
            return new FilteredElementCollector(doc, viewId)
                   .OfClass(typeof(T))
                   .OfType<T>();
        }
        /// <summary>
        /// Elements are filtered by class T, and only those that are also T2 are kept and cast.
        /// </summary>
        public static IEnumerable<T2> GetAllOfClass<T, T2>(this Autodesk.Revit.DB.Document doc, ElementId viewId) where T : class where T2 : class
        {
            return new FilteredElementCollector(doc, viewId)
                   .OfClass(typeof(T))
                   .OfType<T2>();
        }
        /// <summary>
        /// Writability is tested by actually creating a randomly named file with DeleteOnClose,
        /// which removes it as soon as the using block disposes the stream; any exception,
        /// including a missing directory, yields false.
        /// </summary>
        public static bool IsDirectoryWritable(this string dirPath)
        {
            try
            {
                using (FileStream fs = System.IO.File.Create(
                    Path.Combine(
                        dirPath,
                        Path.GetRandomFileName()),
                    1,
                    FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// True if text contains any listed character; both slashes are in the list, so a full path
        /// such as C:\temp returns true, while letters, digits, spaces, dots, hyphens and
        /// underscores pass.
        /// </summary>
        public static bool ContainsSpecialCharacters(this string text)
        {
            string chars = @"\|!#$%&/()=?»«@£§€{};'<>,:*";
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (text.Contains(c))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
