/*
 * Runs a Revit command that rebuilds void family instances on round ducts and writes void offsets
 * and steering angles into duct fittings and accessories. Execute first hides every instance named
 * Void in the active view and deletes the unhosted ones. It then shows MainWindow inside a nested
 * dispatcher loop and reads what the window leaves in Properties.Settings.Default and
 * MainWindow.success. On success it deletes the old voids, either all of them or those hosted on
 * chosen ducts, places one sized and rotated void per round duct, and sets parameters on fittings.
 * A second transaction then mirrors the steering angle of fittings whose edges do not line up with
 * their duct, and a final cleanup hides voids and deletes unhosted ones; the failure branches
 * return Result.Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace ValroRia
{
    public partial class Command_Editace : IExternalCommand
    {
        /// <summary>
        /// Entry point Revit calls for this external command. The result is Succeeded only after
        /// the full edit path has run to its final cleanup. It is Failed when no Void family type
        /// exists, or when the window does not report success. It is also Failed when a fixed
        /// offset of zero is chosen without ratio mode. Exceptions raised outside the local try
        /// blocks leave the method and reach Revit.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // The UI application is the source of both the active UI document and, through it, the
            // active view in which voids get hidden at the start and at the end.
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Autodesk.Revit.ApplicationServices.Application application = uiApp.Application;
            // All later collectors, transactions, GetElement calls and deletions run against this
            // one document; nothing here switches documents between the dialog and the edits.
            Document document = uiDoc.Document;
            // Command0 is created and its Execute is run with the UI application before any of
            // this command's own transactions start, so its effects are already in place when the
            // first cleanup collects voids.
            Command0 command0 = new Command0();
            command0.Execute(uiApp);
            #region deleting old voids
            // Cleanup pass before the dialog. Every instance named Void is hidden in the active
            // view, and those no longer attached to a host are deleted, all in one committed
            // transaction named HideVoids.
            using (Transaction transaction = new Transaction (document, "HideVoids"))
            {
                transaction.Start();
                // Matching is by the element Name alone, so any family instance with that name is
                // included whatever its family or category. The same test is used at the end of
                // the command.
                List<FamilyInstance> FamilyInstancestodelete = (from FamilyInstance a in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)) select a).ToList().FindAll(delegate (FamilyInstance a)
                {
                    return a.Name == "Void";
                });
                try
                {
                    // Hiding is wrapped in an empty catch, so if HideElements throws, the deletion
                    // of unhosted voids below still runs and the transaction still commits.
                    uiDoc.ActiveView.HideElements((from a in FamilyInstancestodelete select a.Id).ToList());
                }
                catch { }
                // Only voids whose Host is null are deleted here. Hosted ones stay, hidden, until
                // the edit path decides whether to remove them, which happens only after the
                // window reports success.
                foreach (FamilyInstance fam in FamilyInstancestodelete.FindAll(delegate (FamilyInstance a)
                { return a.Host == null; }))
                {
                    document.Delete(fam.Id);
                }
                // Committing here makes the hidden state and deletions permanent even if the user
                // later cancels the window, because the failure path does not roll this back.
                transaction.Commit();
            }
            #endregion
            #region edit

            // Attributes.FromDictionary reads localized text from App.dict. When the dictionary
            // has no values, it is replaced and filled by App.SetLanguageDictionary before the
            // first lookup below, such as key L8 in the missing-type message.
            if (App.dict.Values.Count == 0)
            {
                App.dict = new ResourceDictionary();
                // Filling the new dictionary must come before any FromDictionary call in this
                // method, including the transaction names built from keys L44, L4 and L45.
                App.SetLanguageDictionary();
            }

            // The first family type named Void is the one every new void is placed from.
            // FirstOrDefault yields null when the project contains no type with that name.
            FamilySymbol voidSymbol = (from FamilySymbol a in new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)) select a).ToList().FirstOrDefault(delegate (FamilySymbol a)
            {
                return a.Name == "Void";
            });
            // Without the Void type nothing can be placed. The command therefore stops before the
            // window is opened, after the first cleanup has already been committed.
            if (voidSymbol == null)
            {
                // The message is assembled from three localized keys around the literal type name,
                // and shown with the Hand icon as an error box.
                MessageBox.Show(Attributes.FromDictionary("L8") + " Void" +  Attributes.FromDictionary("L7"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Hand );
                return Result.Failed;
            }
            // All ducts in the document are collected once here. Whole-model mode places voids on
            // these, and this list is also what gets recorded in DuctsWOffset.
            List<Duct> ducts = (from Duct a in new FilteredElementCollector(document).OfClass(typeof(Duct)) select a).ToList();
            // Sorting by descending integer id fixes the processing order. Ducts with higher ids
            // are handled first in whole-model mode, as chosen elements are in selection mode.
            ducts = ducts.OrderByDescending(a => a.Id.IntegerValue).ToList();
            // Fittings and accessories are treated alike. An instance qualifies when its category
            // id, compared as an integer, equals either built-in category. Each qualifying
            // instance gets void offsets and steering angles in whole-model mode.
            List<FamilyInstance> tvarovkyList = (from FamilyInstance a in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)) select a).ToList().FindAll(delegate (FamilyInstance a)
            {
                return a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting || a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory;
            });
            // Collected before the window opens, after the first cleanup, so this list holds the
            // hosted voids that survived it. Whole-model mode deletes all of them; selection mode
            // deletes only those whose host is a chosen duct.
            List<FamilyInstance> VoidList = (from FamilyInstance a in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)) select a).ToList().FindAll(delegate (FamilyInstance a)
            {
                return a.Name == "Void";
            });
            // The window receives the UI document, so it can work with the same model while it is
            // open.
            MainWindow mainWindow = new MainWindow(uiDoc);
            // Show is modeless and returns at once. The nested loop started next is what keeps the
            // window responsive while Execute waits.
            mainWindow.Show();
            // Dispatcher.Run starts a WPF message loop on this thread, so Execute pauses here
            // until that loop is ended. Everything read below, MainWindow.success and the
            // settings, is what the window left behind.
            System.Windows.Threading.Dispatcher.Run();

            // odsazeni is the fixed offset string passed through
            // MainWindow.ValueIfFromImperialormmToFoots. It is parsed again at each use:
            // subtracting an offset of 0.1 from a diameter of 0.5 gives a void offset of 0.4.
            string odsazeni = MainWindow.ValueIfFromImperialormmToFoots(Properties.Settings.Default.odsazeni);
            // pomer selects ratio mode, in which offsets are a percentage of each diameter taken
            // from odsazeniPomer, instead of the diameter minus odsazeni. It is copied once and
            // steers the fitting branches below.
            bool pomer = Properties.Settings.Default.Pomer;
            // Without a ratio, an offset of 0 creates nothing, so the old voids are not deleted
            // either and the failure message at the end is shown.
            if (MainWindow.success && (pomer || ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni, 0) != 0))
            {
                // Collects one localized line per fitting whose steering check throws. The lines
                // are shown together in one information box after both edit passes, and only when
                // at least one was added.
                string errormessage = "";
                // Holds each duct's integer id paired with its RBS_OFFSET_PARAM value. The values
                // are read in the push regions, before any void is placed or any fitting parameter
                // is changed.
                List<DuctWithOffset> DuctsWOffset = new List<DuctWithOffset>();
                #region choice stuff and rotate correctly
                // Deleting the old voids and activating the Void type happen in one committed
                // transaction, so the placement transactions that follow start with neither old
                // voids nor an inactive symbol.
                using (Transaction transaction = new Transaction(document, Attributes.FromDictionary("L44")))
                {
                    transaction.Start();
                    // ChooseAll distinguishes whole-model mode from selection mode. The same flag
                    // decides, further down, which elements get new voids and parameters.
                    if (Properties.Settings.Default.ChooseAll)
                    {
                        // Whole-model mode removes every void in VoidList, hosted or not. These
                        // are the instances that will be replaced by freshly placed voids.
                        document.Delete((from FamilyInstance a in VoidList select a.Id).ToList());
                    }
                    else
                    {
                        // ListElementu holds the integer ids chosen in the window. Each id is
                        // resolved to its element in this document to find which ducts are being
                        // re-edited.
                        List<Element> selected = (from int a in Properties.Settings.Default.ListElementu select document.GetElement(new ElementId(a))).ToList();
                        // Voids are gathered first and deleted together after the loop, so the
                        // collection being iterated is not changed while the loop runs.
                        List<Element> tobedeleted = new List<Element>();
                        // Null entries and voids without a host are filtered out, because the
                        // comparison below reads the host's id.
                        foreach (FamilyInstance fam in VoidList.FindAll(delegate (FamilyInstance a) { return a != null; }).FindAll(delegate (FamilyInstance a) { return a.Host != null; }))
                        {
                            // A void is marked for removal when its host's integer id equals the
                            // id of a chosen element that is a Duct. Voids hosted on chosen
                            // fittings, or on ducts that were not chosen, survive. The id list is
                            // rebuilt for each void.
                            if ((from a in selected.FindAll(delegate (Element a) { return a is Duct; }) select a.Id.IntegerValue).Contains(fam.Host.Id.IntegerValue))
                            {
                                tobedeleted.Add(fam);
                            }
                        }
                        // All marked voids are deleted in one call; with none marked, the list
                        // passed is empty.
                        document.Delete((from Element a in tobedeleted select a.Id).ToList());
                    }
                    // Revit requires a family symbol to be active before NewFamilyInstance can
                    // place it. Activation therefore happens inside this transaction, before
                    // either placement loop.
                    if (!voidSymbol.IsActive)
                    {
                        voidSymbol.Activate();
                    }
                    // After this commit the old voids are gone, and any later failure cannot bring
                    // them back.
                    transaction.Commit();
                }
                #endregion
                #region all
                // Always true here: a zero offset without a ratio has already gone to the failure
                // message at the end, before any void was deleted.
                if (pomer || ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni, 0) != 0)
                {
                    // Whole-model mode walks every duct and every fitting or accessory collected
                    // before the window opened. Otherwise only the elements whose ids are stored
                    // in ListElementu are edited.
                    if (Properties.Settings.Default.ChooseAll)
                    {
                        // One transaction covers all void placement and all fitting parameter
                        // writes for the model. It is committed after the progress bar closes, and
                        // the variable is then reused for the steering correction transaction.
                        Transaction transaction = new Transaction(document, Attributes.FromDictionary("L4"));
                        {
                            transaction.Start();
                            #region push
                            // Every duct is recorded, round or not, before placement begins, so
                            // each stored offset is the value from before this run.
                            foreach (Duct duct in ducts)
                            {
                                DuctsWOffset.Add(new DuctWithOffset { id = duct.Id.IntegerValue, offset = duct.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble() });
                            }
                            #endregion push

                            // The progress bar is a separate window, shown while the loops run and
                            // closed just before the commit.
                            CustomProgressBar customProgressBar = new CustomProgressBar();
                            customProgressBar.Show();
                            customProgressBar.textUpdate(Attributes.FromDictionary("L10"));
                            // The bar counts one step per duct and one per fitting. Plus is called
                            // at the end of each loop pass, so with 40 ducts and 10 fittings the
                            // maximum is 50.
                            int maximalprogress = ducts.Count + tvarovkyList.Count;
                            customProgressBar.SetMax(maximalprogress);
                            // Ducts are visited in descending id order. Each round duct gets one
                            // new void on the end face chosen below.
                            foreach (Duct duct in ducts)
                            {
                                // Only ducts whose first connector reports a round profile get a
                                // void. Ducts of any other profile fall straight through to the
                                // progress step.
                                if (duct.ConnectorManager.Connectors.Cast<Connector>().First().Shape == ConnectorProfileType.Round)
                                {
                                    // The Origin of the duct's location line is the reference
                                    // point used to pick one end face when both ends match the
                                    // expected area.
                                    XYZ ductOrigin = ((Line)((LocationCurve)duct.Location).Curve).Origin;
                                    List<PlanarFace> planarFaces = new List<PlanarFace>();
                                    // ComputeReferences is set so the returned faces carry
                                    // references, which face-based NewFamilyInstance placement
                                    // needs.
                                    Options options = new Options();
                                    options.ComputeReferences = true;
                                    // The duct geometry is read with the options above. Every
                                    // planar face of every solid in it is gathered; non-solid
                                    // objects are skipped.
                                    GeometryElement theSolids = duct.get_Geometry(options);
                                    foreach (GeometryObject gObj in theSolids)
                                    {
                                        // The curved side of a round duct is not a PlanarFace, so
                                        // it is not collected. Only flat faces, such as the ends,
                                        // enter planarFaces.
                                        Solid solid = gObj as Solid;
                                        if (solid == null) continue;
                                        foreach (PlanarFace face in solid.Faces.OfType<PlanarFace>())
                                        {
                                            planarFaces.Add(face);
                                        }
                                    }
                                    // The expected end-face area is πr². A duct of diameter 0.5 ft
                                    // gives r = 0.25 and an area of about 0.196 ft² in Revit's
                                    // internal units.
                                    double radius = duct.Diameter / 2;
                                    // This area is the only test for which planar face is an end
                                    // face; faces of other sizes are ignored unless none matches.
                                    double area = Math.PI * Math.Pow(radius, 2);
                                    PlanarFace endFace = null;
                                    // A face counts as a match when its area is within 0.01 of the
                                    // expected value; for example, 0.190 and 0.200 both match
                                    // 0.196.
                                    if (planarFaces.FindAll(delegate (PlanarFace a) { return Math.Abs(a.Area - area) <= 0.01; }).Count == 0)
                                    {
                                        // When nothing matches, ordering by the signed difference
                                        // a.Area - area puts the smallest face first, and that
                                        // face is taken.
                                        endFace = (from PlanarFace a in planarFaces orderby a.Area - area ascending select a).FirstOrDefault();
                                    }
                                    else
                                    {
                                        // Non-matching faces are dropped before sorting by
                                        // distance, so only real end-face candidates compete.
                                        planarFaces = planarFaces.FindAll(delegate (PlanarFace a) { return Math.Abs(a.Area - area) <= 0.01; });
                                        // Among matching faces, the one whose Origin lies nearest
                                        // the duct line's Origin wins, so the same end is chosen
                                        // on each run.
                                        planarFaces = (from PlanarFace a in planarFaces orderby a.Origin.DistanceTo(ductOrigin) ascending select a).ToList();
                                        endFace = planarFaces.FirstOrDefault();
                                    }
                                    if (endFace != null)
                                    {
                                        // The void is placed at the centre of the face's UV
                                        // bounding box. With Min (0, 0) and Max (0.5, 0.5) the
                                        // midpoint is (0.25, 0.25), which Evaluate turns into a
                                        // model-space point on the face.
                                        BoundingBoxUV boundingBoxUV = endFace.GetBoundingBox();
                                        UV uv = (boundingBoxUV.Max + boundingBoxUV.Min) / 2;
                                        XYZ xyz = endFace.Evaluate(uv);
                                        // GetZvector is called with the document, duct and end
                                        // face. Its result is the reference-direction argument of
                                        // the face-based placement below.
                                        XYZ zVector = GetZvector(document, duct, endFace);
                                        // A null direction skips the duct entirely, so no void is
                                        // placed and this pass ends before the progress step.
                                        if (zVector == null) continue;
                                        // A zero diameter would give a void with zero Width, so
                                        // placement is skipped for such a duct.
                                        if (duct.Diameter != 0)
                                        {
                                            FamilyInstance familyInstance = null;
                                            // Placement is tried with the computed direction
                                            // first. If Revit rejects it, the same face and point
                                            // are retried with the Y axis.
                                            try
                                            {
                                                familyInstance = document.Create.NewFamilyInstance(endFace, xyz, zVector, voidSymbol);
                                            }
                                            catch
                                            {
                                                // The retry has no catch of its own, so an exception
                                                // here leaves Execute with the transaction still
                                                // open.
                                                familyInstance = document.Create.NewFamilyInstance(endFace, xyz, XYZ.BasisY, voidSymbol);
                                            }
                                            // DEPTH receives the duct's inner-diameter parameter
                                            // and Width its outer Diameter, both as internal
                                            // lengths in feet.
                                            familyInstance.LookupParameter("DEPTH").Set(duct.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble());
                                            // Width equals the outer diameter, so a 0.5 ft duct
                                            // gets a void 0.5 ft wide.
                                            familyInstance.LookupParameter("Width").Set(duct.Diameter);
                                            // Properties.Settings.Default.Pomer is read again
                                            // here; it holds the same flag that was copied into
                                            // pomer.
                                            if (Properties.Settings.Default.Pomer)
                                            {
                                                // Ratio mode: a 0.5 ft duct with odsazeniPomer 20
                                                // gives 0.5 / 100 × (100 − 20) = 0.4. The value goes
                                                // into the Void Offset parameter that is an
                                                // InternalDefinition with BuiltInParameter INVALID,
                                                // which leaves out built-in parameters of the same
                                                // name.
                                                double voidOffset = duct.Diameter / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                (from a in (from Parameter a in familyInstance.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(voidOffset);
                                            }
                                            else
                                            {
                                                (from a in (from Parameter a in familyInstance.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(duct.Diameter - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                            }
                                            // The void is turned about an axis through its
                                            // placement point along the face normal. rotace holds
                                            // whole degrees and is converted with π/180, so 90
                                            // becomes 1.5708 rad, applied here as −1.5708.
                                            ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(xyz, endFace.FaceNormal), -(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace)));
                                        }
                                    }
                                }
                                // The bar advances for round and non-round ducts alike once the
                                // duct's branch has finished.
                                customProgressBar.Plus();
                            }
                            // The same transaction then visits each fitting or accessory and
                            // writes its void offsets and steering angles.
                            foreach (FamilyInstance Fitting in tvarovkyList)
                            {
                                // Ratio mode fills up to five offset slots from connector
                                // diameters. Without ratio mode, the else branch subtracts the
                                // fixed offset instead.
                                if (pomer)
                                {
                                    // Connectors are read from the MEP model's connector manager.
                                    // Sorting them by Id makes the slots alfa, beta, gamma, delta
                                    // and zeta map to connectors 0 to 4.
                                    List<Connector> connectors = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                    // Id order decides which connector feeds which Void Offset
                                    // number, so changing this sort changes which end receives
                                    // which value.
                                    connectors = connectors.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                    // Each slot starts at 10/305 (about 0.0328) and keeps it when
                                    // its connector is not round. Round connectors overwrite it
                                    // with diameter × (100 − ratio) / 100.
                                    double alfa = 10d / 305d;
                                    double beta = 10d / 305d;
                                    double gamma = 10d / 305d;
                                    double delta = 10d / 305d;
                                    double zeta = 10d / 305d;
                                    // Only fittings with 2, 3, 4 or 5 connectors get offsets. Any
                                    // other count writes no offset, but the steering angles below
                                    // are still set.
                                    if (connectors.Count == 2)
                                    {
                                        // Two connectors: alfa comes from the first connector by
                                        // Id when that connector is round.
                                        if (connectors[0].Shape == ConnectorProfileType.Round)
                                        {
                                            // With radius 0.25 the diameter is 0.5; with ratio 20,
                                            // alfa = 0.5 / 100 × 80 = 0.4.
                                            alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                        }
                                        // beta comes from the second connector. With radius 0.1
                                        // and ratio 20 it is 0.2 / 100 × 80 = 0.16.
                                        if (connectors[1].Shape == ConnectorProfileType.Round)
                                        {
                                            beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                        }
                                        // A transition whose lower-Id connector is rectangular
                                        // takes alfa from its second connector when that one is
                                        // round, so the first offset follows the round end.
                                        if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                        {
                                            // Example: a rectangular-to-round transition whose
                                            // round end has radius 0.2 gets alfa = 0.4 × 0.8 =
                                            // 0.32, and beta is the same 0.32.
                                            if (connectors[1].Shape == ConnectorProfileType.Round)
                                            {
                                                alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                            }
                                        }
                                        else
                                        {
                                            // A cap with a rectangular first connector and a round
                                            // second connector gets the same shift. This is
                                            // checked only when the fitting is not a transition
                                            // with a rectangular first connector.
                                            if (Fitting.MEPModel.PartType == PartType.Cap && connectors[0].Shape == ConnectorProfileType.Rectangular && connectors[1].Shape == ConnectorProfileType.Round)
                                            {
                                                alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                            }
                                        }
                                        // Each write selects the parameter with this exact name
                                        // whose definition is an InternalDefinition with
                                        // BuiltInParameter INVALID, which leaves out built-in
                                        // parameters. Void Offset and Void Offset1 both receive
                                        // alfa.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                        }
                                        catch
                                        {
                                        }
                                        // When no such parameter exists, FirstOrDefault returns
                                        // null and Set throws. The empty catch then skips only
                                        // this one write and moves to the next name.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                        }
                                        catch
                                        {
                                        }
                                        // Void Offset2 receives beta, the value from the second
                                        // connector, or 10/305 when that connector is not round.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    else
                                    {
                                        // Three connectors write Void Offset1 to Void Offset3
                                        // only; the name without a number is not written in this
                                        // case.
                                        if (connectors.Count == 3)
                                        {
                                            // Each of the three slots is filled independently from
                                            // its own connector, in ascending Id order.
                                            if (connectors[0].Shape == ConnectorProfileType.Round)
                                            {
                                                alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                            }
                                            if (connectors[1].Shape == ConnectorProfileType.Round)
                                            {
                                                beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                            }
                                            // gamma comes from the third connector; with radius
                                            // 0.15 and ratio 25 it is 0.3 / 100 × 75 = 0.225.
                                            if (connectors[2].Shape == ConnectorProfileType.Round)
                                            {
                                                gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                            }
                                            // For a transition with a rectangular first connector,
                                            // alfa is taken from connector 1 and beta from
                                            // connector 2. gamma keeps connector 2's value, so
                                            // beta and gamma end up equal.
                                            if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                            {
                                                if (connectors[1].Shape == ConnectorProfileType.Round)
                                                {
                                                    alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                                // Example: connector 2 with radius 0.2 and ratio 20
                                                // gives 0.32, written to both Void Offset2 and Void
                                                // Offset3.
                                                if (connectors[2].Shape == ConnectorProfileType.Round)
                                                {
                                                    beta = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                            }
                                            // Void Offset1 gets alfa; a missing parameter or a
                                            // failed Set is caught and ignored.
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                            }
                                            catch
                                            {

                                            }
                                            // Void Offset2 gets beta, after any shift made for a
                                            // rectangular-first transition.
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                            }
                                            catch
                                            {
                                            }
                                            // Void Offset3 gets gamma, which without a shift comes
                                            // from the third connector by Id.
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // Four connectors map to Void Offset1 to Void Offset4,
                                            // one connector each, in Id order.
                                            if (connectors.Count == 4)
                                            {
                                                if (connectors[0].Shape == ConnectorProfileType.Round)
                                                {
                                                    alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                                if (connectors[1].Shape == ConnectorProfileType.Round)
                                                {
                                                    beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                                if (connectors[2].Shape == ConnectorProfileType.Round)
                                                {
                                                    gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                                // delta comes from the fourth connector; left at
                                                // 10/305 when that connector is not round.
                                                if (connectors[3].Shape == ConnectorProfileType.Round)
                                                {
                                                    delta = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                }
                                                // The transition shift moves every value one
                                                // connector later: alfa from 1, beta from 2, gamma
                                                // from 3. delta already holds connector 3's value,
                                                // so the last two slots match.
                                                if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                                {
                                                    if (connectors[1].Shape == ConnectorProfileType.Round)
                                                    {
                                                        alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    if (connectors[2].Shape == ConnectorProfileType.Round)
                                                    {
                                                        beta = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    // Example: connector 3 with radius 0.1 and ratio 10
                                                    // gives 0.2 × 0.9 = 0.18 for both gamma and delta.
                                                    if (connectors[3].Shape == ConnectorProfileType.Round)
                                                    {
                                                        gamma = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                }
                                                // The four writes are independent, so a family that
                                                // defines only some of these names gets those names
                                                // and skips the rest.
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                                }
                                                catch
                                                {
                                                }
                                                // Void Offset4 gets delta, the fourth connector's
                                                // value.
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(delta);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                            {
                                                // Five connectors map to Void Offset1 to Void
                                                // Offset5 with no transition or cap shift.
                                                if (connectors.Count == 5)
                                                {
                                                    if (connectors[0].Shape == ConnectorProfileType.Round)
                                                    {
                                                        alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    if (connectors[1].Shape == ConnectorProfileType.Round)
                                                    {
                                                        beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    if (connectors[2].Shape == ConnectorProfileType.Round)
                                                    {
                                                        gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    if (connectors[3].Shape == ConnectorProfileType.Round)
                                                    {
                                                        delta = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    // zeta comes from the fifth connector by Id; with
                                                    // radius 0.125 and ratio 20 it is 0.25 × 0.8 = 0.2.
                                                    if (connectors[4].Shape == ConnectorProfileType.Round)
                                                    {
                                                        zeta = connectors[4].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    // The five writes follow the same pattern: select by
                                                    // exact name and by a non-built-in definition, then
                                                    // Set, with each failure isolated.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(delta);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // Void Offset5 is written only in the five-connector
                                                    // case.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset5"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(zeta);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Fixed-offset mode: each offset is a connector diameter minus
                                    // the parsed odsazeni. Connectors are read and sorted by Id as
                                    // in ratio mode.
                                    List<Connector> connectors = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                    connectors = connectors.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                    // A rectangular first connector reverses the order, so the
                                    // offsets start from the highest connector Id.
                                    if (connectors.First().Shape == ConnectorProfileType.Rectangular) connectors = connectors.OrderByDescending(delegate (Connector a) { return a.Id; }).ToList();
                                    // Two connectors: Void Offset and Void Offset1 get the first
                                    // connector's diameter minus odsazeni, and Void Offset2 gets
                                    // the second connector's.
                                    if (connectors.Count == 2)
                                    {
                                        // Radius is read after the optional reversal. For a
                                        // fitting whose lowest-Id connector is rectangular,
                                        // connectors.First() is therefore the highest-Id
                                        // connector. If reading Radius or setting the value
                                        // throws, only this parameter is skipped.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                        }
                                        catch
                                        {
                                        }
                                        // Example: radius 0.25 and odsazeni 0.1 give 0.5 − 0.1 =
                                        // 0.4 for Void Offset1, the same value as Void Offset.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                        }
                                        catch
                                        {
                                        }
                                        // Void Offset2 uses the second connector in the current
                                        // order. With radius 0.2 and odsazeni 0.1 it gets 0.3.
                                        try
                                        {
                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        // Three connectors write Void Offset1 to Void Offset3 from
                                        // connectors 0 to 2 in the current order.
                                        if (connectors.Count == 3)
                                        {
                                            // There is no default value in this mode. A connector
                                            // whose Radius cannot be read simply leaves its
                                            // parameter unchanged.
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                            }
                                            catch
                                            {
                                            }
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                            }
                                            catch
                                            {
                                            }
                                            // Void Offset3 gets the third connector's diameter
                                            // minus odsazeni; radius 0.15 with offset 0.05 gives
                                            // 0.25.
                                            try
                                            {
                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // Four connectors write Void Offset1 to Void Offset4,
                                            // one per connector in the current order.
                                            if (connectors.Count == 4)
                                            {
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                }
                                                catch
                                                {
                                                }
                                                // Void Offset4 takes the fourth connector. When the
                                                // order was reversed, this is the lowest-Id
                                                // connector.
                                                try
                                                {
                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[3].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                            {
                                                // Five connectors write Void Offset1 to Void
                                                // Offset5; fittings with any other count get no
                                                // offset writes in this mode.
                                                if (connectors.Count == 5)
                                                {
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[3].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // Void Offset5 takes the fifth connector's diameter
                                                    // minus odsazeni.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset5"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[4].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Both steering parameters get rotace converted to radians, so 45
                                // becomes 0.7854. Each write is tried separately, so a family with
                                // only one of the two names, or a rotace that int.Parse rejects,
                                // does not stop the loop.
                                try
                                {
                                    Fitting.LookupParameter("Steering Angle").Set(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                }
                                catch
                                {
                                }
                                // Steering Angle 4 is set to the same value as Steering Angle;
                                // either name may be missing without affecting the other.
                                try
                                {
                                    Fitting.LookupParameter("Steering Angle 4").Set(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                }
                                catch
                                {
                                }
                                // One progress step per fitting, after both offsets and steering
                                // angles have been attempted.
                                customProgressBar.Plus();
                            }
                            // The bar is closed before the commit, so it is gone while Revit
                            // regenerates the model.
                            customProgressBar.Close();
                            // Committing here means the geometry read in the next transaction
                            // reflects the offsets and steering angles just written.
                            transaction.Commit();

                            #region trycatch for fitting
                            // A fresh options object with references enabled is used for the
                            // geometry reads in the steering correction pass.
                            Options options2 = new Options();
                            options2.ComputeReferences = true;
                            // The correction pass runs in its own transaction, named with
                            // localized key L45, after the placement transaction has committed.
                            using (transaction = new Transaction(document, Attributes.FromDictionary("L45")))
                            {
                                transaction.Start();
                                // Every fitting from tvarovkyList is checked. The whole body is
                                // inside one try, so any failure is reported per fitting and the
                                // loop goes on.
                                foreach (FamilyInstance Fitting in tvarovkyList)
                                {
                                    // Exceptions inside this block are caught below, where they
                                    // show a box and add a line to errormessage.
                                    try
                                    {
                                        // The transform maps the fitting's symbol geometry into
                                        // model coordinates. Faces and edges below come from
                                        // SymbolGeometry, so every point passes through it before
                                        // it is compared with connector origins.
                                        Transform fittingTransform = Fitting.GetTotalTransform();
                                        // Connectors are sorted by Id again, so lcon[0] is the
                                        // lowest-Id connector, the same one used first in the
                                        // offset pass.
                                        List<Connector> lcon = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                        lcon = lcon.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                        // The first geometry object is read as a GeometryInstance.
                                        // The largest solid by surface area in its symbol geometry
                                        // stands for the fitting body, and its planar faces are
                                        // the candidates.
                                        List<PlanarFace> fittingFaces = (from Solid a in (Fitting.get_Geometry(options2).First() as GeometryInstance).SymbolGeometry.OfType<Solid>() orderby a.SurfaceArea descending select a).First().Faces.OfType<PlanarFace>().ToList();
                                        // Picks the face whose origin, mapped to model space, lies
                                        // nearest connector 0. Then it takes the first straight
                                        // edge of that face's first edge loop, or null when that
                                        // loop has no line.
                                        Line symbolEdge = (from Edge a in (from EdgeArray a in (from PlanarFace a in fittingFaces orderby fittingTransform.OfPoint(a.Origin).DistanceTo(lcon[0].Origin) select a).FirstOrDefault().EdgeLoops select a).FirstOrDefault() where a.AsCurve() is Line select a).FirstOrDefault()?.AsCurve() as Line;
                                        // A fitting whose nearest face has no straight edge in its
                                        // first loop is skipped without a report.
                                        if (symbolEdge == null) continue;
                                        // The duct is found through connector 0's AllRefs, taking
                                        // the first connected connector owned by a Duct. A fitting
                                        // with no duct on that connector throws and is reported in
                                        // the catch.
                                        Duct duct = (from Connector a in lcon[0].AllRefs.Cast<Connector>() where a.Owner is Duct select a).First().Owner as Duct;
                                        // Only the line of the duct is read here; it decides
                                        // whether to switch to the other end.
                                        Line ductLine = ((LocationCurve)duct.Location).Curve as Line;
                                        // Tessellating a line gives its two end points. A Z
                                        // difference of 0.2 ft or more marks the duct as sloped or
                                        // vertical, and the check then moves to the highest-Id
                                        // connector.
                                        if (Math.Abs(ductLine.Tessellate()[0].Z - ductLine.Tessellate()[1].Z) >= 0.2)
                                        {
                                            lcon = lcon.OrderByDescending(delegate (Connector a) { return a.Id; }).ToList();
                                            // The nearest-face and straight-edge search is
                                            // repeated against the new lcon[0], so the edge lies
                                            // at the end connected to the other duct.
                                            symbolEdge = (from Edge a in (from EdgeArray a in (from PlanarFace a in fittingFaces orderby fittingTransform.OfPoint(a.Origin).DistanceTo(lcon[0].Origin) select a).FirstOrDefault().EdgeLoops select a).FirstOrDefault() where a.AsCurve() is Line select a).FirstOrDefault()?.AsCurve() as Line;
                                            // The duct is looked up again at the new connector, so
                                            // the face comparison below uses the duct at that end.
                                            duct = (from Connector a in lcon[0].AllRefs.Cast<Connector>() where a.Owner is Duct select a).First().Owner as Duct;
                                        }
                                        // Checked again because the second search may also find no
                                        // straight edge.
                                        if (symbolEdge == null) continue;
                                        // The symbol edge's end points are in family coordinates
                                        // and still need the transform.
                                        XYZ sp = symbolEdge.GetEndPoint(0);
                                        XYZ ep = symbolEdge.GetEndPoint(1);
                                        // After the transform, both points are in model space and
                                        // can be compared with the duct's geometry.
                                        sp = fittingTransform.OfPoint(sp);
                                        ep = fittingTransform.OfPoint(ep);
                                        // Building a bound line from the two points gives a
                                        // Direction in model space for the angle test.
                                        Line fittingEdge = Line.CreateBound(sp, ep);
                                        // The duct's largest solid by surface area is taken as its
                                        // body; its planar faces are searched next.
                                        Solid solidDuct = duct.get_Geometry(options2).OfType<Solid>().OrderByDescending(delegate (Solid a) { return a.SurfaceArea; }).First();
                                        PlanarFace faceDuct = null;
                                        // The face search tries an exact orientation first and
                                        // falls back to any planar face when that fails.
                                        try
                                        {
                                            // Keeps duct faces whose normal, measured against
                                            // connector 0's Z axis about the global Z axis, is
                                            // about π away (within 0.01 rad). These are faces
                                            // pointing opposite the connector, and First throws
                                            // when none qualifies.
                                            faceDuct = (from PlanarFace ab in solidDuct.Faces.OfType<PlanarFace>()
                                                        where ab.GraphicsStyleId != null
                                                        select ab).ToList().FindAll(delegate (PlanarFace a) { return Math.Abs(Math.Abs(a.FaceNormal.AngleOnPlaneTo(lcon[0].CoordinateSystem.BasisZ, XYZ.BasisZ)) - Math.PI) < 0.01; }).First();
                                        }
                                        catch
                                        {
                                            // Fallback: the first planar face of the duct body,
                                            // used when no face passes the opposite-normal test.
                                            faceDuct = (from PlanarFace ab in solidDuct.Faces.OfType<PlanarFace>()
                                                        where ab.GraphicsStyleId != null
                                                        select ab).ToList().First();
                                        }

                                        // Takes the first straight edge on the duct face's first
                                        // loop, with the same null rule as the fitting edge.
                                        Line ductEdge = (from Edge a in (from EdgeArray a in faceDuct.EdgeLoops select a).FirstOrDefault() where a.AsCurve() is Line select a).FirstOrDefault()?.AsCurve() as Line;
                                        // Without a straight duct edge there is nothing to
                                        // compare, so the fitting keeps the steering angle from
                                        // the first pass.
                                        if (ductEdge == null) continue;
                                        // AngleOnPlaneTo returns an angle from 0 to 2π measured
                                        // about connector 0's Z axis. This flag accepts angles
                                        // within 0.1 rad of π; for example, 3.10 rad passes.
                                        bool angleOfLineAndFaceIsTrueA = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ)) - Math.PI) < 0.1;
                                        // The second flag accepts angles within 0.1 rad of 2π,
                                        // such as 6.25.
                                        bool angleOfLineAndFaceIsTrueB = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ)) - 2*Math.PI) < 0.1;
                                        // The third flag accepts angles within 0.1 rad of zero.
                                        // Taken together, the three flags accept parallel or
                                        // opposite edges, and an angle of 1.57 passes none.
                                        bool angleOfLineAndFaceIsTrueC = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ))) < 0.1;
                                        // When no flag holds, the steering angle written in the
                                        // first pass is replaced by its mirror 2π − angle. For
                                        // rotace 90 this gives 6.2832 − 1.5708 = 4.7124.
                                        if (!angleOfLineAndFaceIsTrueA && !angleOfLineAndFaceIsTrueB && !angleOfLineAndFaceIsTrueC)
                                        {
                                            try
                                            {
                                                // Steering Angle gets the mirrored value; a missing
                                                // parameter or a non-integer rotace is caught here.
                                                Fitting.LookupParameter("Steering Angle").Set(2 * Math.PI - 0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                            }
                                            catch
                                            {
                                            }
                                            try
                                            {
                                                // Steering Angle 4 gets the same mirrored value,
                                                // independently of the previous write.
                                                Fitting.LookupParameter("Steering Angle 4").Set(2 * Math.PI - 0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The stack trace of any exception for this fitting is
                                        // shown at once in its own box, before the fitting is
                                        // added to the summary.
                                        MessageBox.Show(ex.StackTrace);
                                        // The summary line is built from localized keys L11 and
                                        // L12 around the fitting's integer id. The loop then
                                        // continues with the next fitting.
                                        errormessage += Attributes.FromDictionary("L11") + " " + Fitting.Id.IntegerValue.ToString() + " " + Attributes.FromDictionary("L12") + Environment.NewLine;
                                    }
                                }
                                #endregion
                                // The correction pass commits even when some fittings failed, so
                                // successful corrections are kept.
                                transaction.Commit();
                            }
                        }
                    }
                    else
                    {
                        // Selection mode runs only when ListElementu holds at least one id. With
                        // an empty or null list, no edits are made, but the command still reaches
                        // the cleanup and returns Succeeded.
                        if (Properties.Settings.Default.ListElementu != null && Properties.Settings.Default.ListElementu.Count != 0 && Properties.Settings.Default.ListElementu != new List<int>())
                        {
                            // One transaction covers placement and parameter writes for the chosen
                            // elements only.
                            Transaction transaction = new Transaction(document, Attributes.FromDictionary("L4"));
                            {
                                // Started before the push region, so recording offsets and all
                                // edits share this transaction.
                                transaction.Start();
                                #region push
                                // The progress bar is shown before elements are resolved, and its
                                // maximum is set after the list is known.
                                CustomProgressBar customProgressBar = new CustomProgressBar();
                                customProgressBar.Show();
                                customProgressBar.textUpdate(Attributes.FromDictionary("L10"));
                                // Each stored id is resolved to its element in this document.
                                // Stale ids are not filtered out here.
                                List<Element> chosenElements = (from int a in Properties.Settings.Default.ListElementu select document.GetElement(new ElementId(a))).ToList();
                                // Descending id order matches the duct order used in whole-model
                                // mode.
                                chosenElements = chosenElements.OrderByDescending(delegate (Element a) { return a.Id.IntegerValue; }).ToList();
                                // One progress step per chosen element, whether it is a duct, a
                                // fitting or anything else.
                                customProgressBar.SetMax(chosenElements.Count());
                                // Only chosen ducts are recorded, with the offset they have before
                                // this run.
                                foreach (Element element in chosenElements.FindAll(delegate (Element a) { return a is Duct; }))
                                {
                                    // Each entry stores the duct's integer id and its
                                    // RBS_OFFSET_PARAM value as a double.
                                    DuctsWOffset.Add(new DuctWithOffset { id = element.Id.IntegerValue, offset = element.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble() });
                                }
                                #endregion push
                                // Chosen elements are handled in sorted order. Ducts get voids;
                                // family instances get offsets and steering angles.
                                foreach (Element element in chosenElements)
                                {
                                    // Ducts follow the whole-model duct rules: round ones only,
                                    // placed on one chosen end face.
                                    if (element is Duct)
                                    {
                                        Duct duct = element as Duct;
                                        // The first connector's profile decides whether a void is
                                        // placed, as in whole-model mode.
                                        if (duct.ConnectorManager.Connectors.Cast<Connector>().First().Shape == ConnectorProfileType.Round)
                                        {
                                            // The location line's Origin again chooses between two
                                            // matching end faces.
                                            XYZ ductOrigin = ((Line)((LocationCurve)duct.Location).Curve).Origin;
                                            List<PlanarFace> planarFaces = new List<PlanarFace>();
                                            Options options = new Options();
                                            options.ComputeReferences = true;
                                            // Geometry is read with references enabled so the
                                            // chosen face can host the placement.
                                            GeometryElement theSolids = duct.get_Geometry(options);
                                            foreach (GeometryObject gObj in theSolids)
                                            {
                                                Solid solid = gObj as Solid;
                                                if (solid == null) continue;
                                                foreach (PlanarFace face in solid.Faces.OfType<PlanarFace>())
                                                {
                                                    planarFaces.Add(face);
                                                }
                                            }
                                            // The same πr² target is used; a 0.4 ft duct gives r =
                                            // 0.2 and an area of about 0.126.
                                            double radius = duct.Diameter / 2;
                                            double area = Math.PI * Math.Pow(radius, 2);
                                            PlanarFace endFace = null;
                                            // Faces within 0.01 of the target count as matches;
                                            // with none, the smallest face is taken.
                                            if (planarFaces.FindAll(delegate (PlanarFace a) { return Math.Abs(a.Area - area) <= 0.01; }).Count == 0)
                                            {
                                                endFace = (from PlanarFace a in planarFaces orderby a.Area - area ascending select a).FirstOrDefault();
                                            }
                                            else
                                            {
                                                planarFaces = planarFaces.FindAll(delegate (PlanarFace a) { return Math.Abs(a.Area - area) <= 0.01; });
                                                // Matching faces are ordered by distance from the
                                                // duct origin, and the nearest becomes endFace.
                                                planarFaces = (from PlanarFace a in planarFaces orderby a.Origin.DistanceTo(ductOrigin) ascending select a).ToList();
                                                endFace = planarFaces.FirstOrDefault();
                                            }
                                            // endFace is null only when the duct has no planar
                                            // face at all; that case shows a warning instead of
                                            // placing a void.
                                            if (endFace != null)
                                            {
                                                // The centre of the UV bounding box is evaluated to
                                                // get the placement point on the face.
                                                BoundingBoxUV boundingBoxUV = endFace.GetBoundingBox();
                                                UV uv = (boundingBoxUV.Max + boundingBoxUV.Min) / 2;
                                                XYZ xyz = endFace.Evaluate(uv);
                                                // Unlike whole-model mode, the reference direction
                                                // here is always the global Z axis, with Y as the
                                                // fallback, rather than the value from GetZvector.
                                                XYZ normal = XYZ.BasisZ;
                                                if (duct.Diameter != 0)
                                                {
                                                    FamilyInstance familyInstance = null;
                                                    // If placement with Z is rejected, the retry uses
                                                    // the Y axis; a second failure is not caught.
                                                    try
                                                    {
                                                        familyInstance = document.Create.NewFamilyInstance(endFace, xyz, normal, voidSymbol);
                                                    }
                                                    catch
                                                    {
                                                        // Same face and point as the first attempt; only the
                                                        // reference direction changes.
                                                        familyInstance = document.Create.NewFamilyInstance(endFace, xyz, XYZ.BasisY, voidSymbol);
                                                    }
                                                    // DEPTH takes the inner diameter and Width the outer
                                                    // diameter, as in whole-model mode.
                                                    familyInstance.LookupParameter("DEPTH").Set(duct.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble());
                                                    familyInstance.LookupParameter("Width").Set(duct.Diameter);
                                                    // Ratio and fixed-offset modes give the same values
                                                    // as for whole-model ducts.
                                                    if (Properties.Settings.Default.Pomer)
                                                    {
                                                        // Example: diameter 0.4 with ratio 15 gives 0.4 /
                                                        // 100 × 85 = 0.34. In fixed mode, 0.4 − 0.05 gives
                                                        // 0.35.
                                                        double voidOffset = duct.Diameter / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        (from a in (from Parameter a in familyInstance.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(voidOffset);
                                                    }
                                                    else
                                                    {
                                                        (from a in (from Parameter a in familyInstance.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(duct.Diameter - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    // The rotation is the same negated rotace angle
                                                    // about the face normal through the placement point.
                                                    ElementTransformUtils.RotateElement(document, familyInstance.Id, Line.CreateUnbound(xyz, endFace.FaceNormal), -(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace)));
                                                }
                                            }
                                            else
                                            {
                                                // The warning uses localized keys L13 and L2 and is
                                                // shown once per duct that has no planar face. The
                                                // loop then continues.
                                                MessageBox.Show(Attributes.FromDictionary("L13"), Attributes.FromDictionary("L2"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-duct elements are edited only when they are family
                                        // instances; anything else just advances the bar.
                                        FamilyInstance Fitting = element as FamilyInstance;
                                        // Any family instance qualifies here, not only fittings
                                        // and accessories. One without an MEP model or connectors
                                        // throws outside a local catch.
                                        if (Fitting != null)
                                        {
                                            // Ratio mode follows the same slot rules as in
                                            // whole-model mode.
                                            if (pomer)
                                            {
                                                // Connectors are sorted by Id so slots map to
                                                // connectors 0 to 4.
                                                List<Connector> connectors = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                                connectors = connectors.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                                // Non-round connectors keep the 10/305 default in
                                                // their slot.
                                                double alfa = 10d / 305d;
                                                double beta = 10d / 305d;
                                                double gamma = 10d / 305d;
                                                double delta = 10d / 305d;
                                                double zeta = 10d / 305d;
                                                // Two connectors write Void Offset, Void Offset1 and
                                                // Void Offset2.
                                                if (connectors.Count == 2)
                                                {
                                                    if (connectors[0].Shape == ConnectorProfileType.Round)
                                                    {
                                                        alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    if (connectors[1].Shape == ConnectorProfileType.Round)
                                                    {
                                                        beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                    }
                                                    // A rectangular-first transition shifts alfa to its
                                                    // round second connector.
                                                    if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                                    {
                                                        if (connectors[1].Shape == ConnectorProfileType.Round)
                                                        {
                                                            alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A rectangular-first cap with a round second
                                                        // connector gets the same shift, checked only when
                                                        // the transition shift did not apply.
                                                        if (Fitting.MEPModel.PartType == PartType.Cap && connectors[0].Shape == ConnectorProfileType.Rectangular && connectors[1].Shape == ConnectorProfileType.Round)
                                                        {
                                                            alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        }
                                                    }
                                                    // Void Offset gets alfa; a failed lookup or Set is
                                                    // ignored.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // Void Offset1 also gets alfa, so families with
                                                    // either name receive the first value.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // Void Offset2 gets beta from the second connector.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                    }
                                                    catch
                                                    {
                                                    }

                                                }
                                                else
                                                {
                                                    // Three connectors write Void Offset1 to Void
                                                    // Offset3.
                                                    if (connectors.Count == 3)
                                                    {
                                                        if (connectors[0].Shape == ConnectorProfileType.Round)
                                                        {
                                                            alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        }
                                                        if (connectors[1].Shape == ConnectorProfileType.Round)
                                                        {
                                                            beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        }
                                                        if (connectors[2].Shape == ConnectorProfileType.Round)
                                                        {
                                                            gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                        }
                                                        // A rectangular-first transition shifts alfa and
                                                        // beta one connector later, leaving beta and gamma
                                                        // equal.
                                                        if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                                        {
                                                            if (connectors[1].Shape == ConnectorProfileType.Round)
                                                            {
                                                                alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                            if (connectors[2].Shape == ConnectorProfileType.Round)
                                                            {
                                                                beta = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                        }
                                                        // Each offset write is isolated, so one missing
                                                        // parameter does not block the next.
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Four connectors write Void Offset1 to Void
                                                        // Offset4.
                                                        if (connectors.Count == 4)
                                                        {
                                                            if (connectors[0].Shape == ConnectorProfileType.Round)
                                                            {
                                                                alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                            if (connectors[1].Shape == ConnectorProfileType.Round)
                                                            {
                                                                beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                            if (connectors[2].Shape == ConnectorProfileType.Round)
                                                            {
                                                                gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                            if (connectors[3].Shape == ConnectorProfileType.Round)
                                                            {
                                                                delta = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                            }
                                                            // The shift for four connectors moves alfa, beta and
                                                            // gamma one connector later; delta keeps connector
                                                            // 3's value.
                                                            if (Fitting.MEPModel.PartType == PartType.Transition && connectors[0].Shape == ConnectorProfileType.Rectangular)
                                                            {
                                                                if (connectors[1].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    alfa = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[2].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    beta = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[3].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    gamma = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                            }
                                                            // Void Offset1 gets alfa after any shift.
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            // Void Offset4 gets delta from the fourth connector.
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(delta);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Five connectors write Void Offset1 to Void Offset5
                                                            // with no shift.
                                                            if (connectors.Count == 5)
                                                            {

                                                                // Each of the five slots is filled only when its own
                                                                // connector is round.
                                                                if (connectors[0].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    alfa = connectors[0].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[1].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    beta = connectors[1].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[2].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    gamma = connectors[2].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[3].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    delta = connectors[3].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                if (connectors[4].Shape == ConnectorProfileType.Round)
                                                                {
                                                                    zeta = connectors[4].Radius * 2 / 100 * (100 - ZenneDex.Methods.CCMath.TryParseUniversal(Properties.Settings.Default.odsazeniPomer));
                                                                }
                                                                // The five writes mirror the whole-model
                                                                // five-connector case one for one.
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(alfa);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(beta);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(gamma);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(delta);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                // Void Offset5 gets zeta, the fifth connector's
                                                                // value.
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset5"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(zeta);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Fixed-offset mode for a chosen fitting: each
                                                // offset is a connector diameter minus odsazeni.
                                                List<Connector> connectors = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                                connectors = connectors.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                                // Without the ratio, as in whole-model mode, a
                                                // rectangular first connector reverses the order, so
                                                // the offsets start from the highest connector Id.
                                                if (connectors.First().Shape == ConnectorProfileType.Rectangular) connectors = connectors.OrderByDescending(delegate (Connector a) { return a.Id; }).ToList();
                                                // Two connectors: Void Offset and Void Offset1 get
                                                // connector 0 in the current order, and Void Offset2
                                                // gets connector 1.
                                                if (connectors.Count == 2)
                                                {
                                                    // Example: a rectangular-first fitting whose
                                                    // highest-Id connector has radius 0.2, with odsazeni
                                                    // 0.1, gets 0.3 for Void Offset.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {

                                                    }
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // Void Offset2 gets the second connector in the
                                                    // current order, minus odsazeni.
                                                    try
                                                    {
                                                        (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // Three connectors write Void Offset1 to Void
                                                    // Offset3, with no default for unreadable
                                                    // connectors.
                                                    if (connectors.Count == 3)
                                                    {
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                        }
                                                        catch
                                                        {

                                                        }
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Four connectors write Void Offset1 to Void Offset4
                                                        // in the current order.
                                                        if (connectors.Count == 4)
                                                        {
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                            }
                                                            catch
                                                            {

                                                            }
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[3].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Five connectors write Void Offset1 to Void
                                                            // Offset5; other counts get no offsets.
                                                            if (connectors.Count == 5)
                                                            {
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset1"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors.First().Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                                }
                                                                catch
                                                                {

                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset2"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[1].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset3"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[2].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset4"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[3].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                // Void Offset5 gets the fifth connector's diameter
                                                                // minus odsazeni.
                                                                try
                                                                {
                                                                    (from a in (from Parameter a in Fitting.Parameters select a).ToList().FindAll(delegate (Parameter a) { return a.Definition.Name == "Void Offset5"; }) where a.Definition is InternalDefinition && (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID select a).FirstOrDefault().Set(connectors[4].Radius * 2 - ZenneDex.Methods.CCMath.TryParseUniversal(odsazeni));
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // Steering angles are written for every chosen family
                                            // instance, whatever its connector count.
                                            try
                                            {
                                                Fitting.LookupParameter("Steering Angle").Set(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                            }
                                            catch
                                            {
                                            }
                                            // Steering Angle 4 is tried separately, with the same
                                            // value as Steering Angle.
                                            try
                                            {
                                                Fitting.LookupParameter("Steering Angle 4").Set(0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    // The bar advances once per chosen element, including ducts
                                    // without a void.
                                    customProgressBar.Plus();
                                }
                                // Closed before the commit, as in whole-model mode.
                                customProgressBar.Close();
                                // After this commit, the geometry for the correction pass reflects
                                // the new parameter values.
                                transaction.Commit();

                                #region trycatch fittings
                                // New options with references enabled for the correction pass over
                                // chosen family instances.
                                Options options2 = new Options();
                                options2.ComputeReferences = true;
                                // A second transaction, named with key L45, corrects steering
                                // angles after the edits have committed.
                                using (transaction = new Transaction(document, Attributes.FromDictionary("L45")))
                                {
                                    transaction.Start();
                                    // Every chosen family instance is checked, not only those in
                                    // the fitting and accessory categories; any that throws is
                                    // reported.
                                    foreach (FamilyInstance Fitting in chosenElements.FindAll(delegate (Element a) { return a is FamilyInstance; }))
                                    {
                                        // Any exception for one instance is caught below and
                                        // reported by id, and the loop continues.
                                        try
                                        {
                                            // The transform maps symbol geometry into model space
                                            // before distances to connectors are measured.
                                            Transform fittingTransform = Fitting.GetTotalTransform();
                                            List<Connector> lcon = (from Connector a in Fitting.MEPModel.ConnectorManager.Connectors select a).ToList();
                                            lcon = lcon.OrderBy(delegate (Connector a) { return a.Id; }).ToList();
                                            // Same face and edge search as whole-model mode, but
                                            // with First instead of FirstOrDefault, so a face
                                            // without a straight edge throws and is reported
                                            // rather than skipped. There is no sloped-duct check,
                                            // so connector 0's end is always used.
                                            Line symbolEdge = (from Edge a in (from EdgeArray a in (from PlanarFace a in (from Solid a in (Fitting.get_Geometry(options2).First() as GeometryInstance).SymbolGeometry.OfType<Solid>() orderby a.SurfaceArea descending select a).First().Faces.OfType<PlanarFace>() orderby fittingTransform.OfPoint(a.Origin).DistanceTo(lcon[0].Origin) select a).FirstOrDefault().EdgeLoops select a).FirstOrDefault() where a.AsCurve() is Line select a).First().AsCurve() as Line;
                                            // The duct is the first Duct owner among connector 0's
                                            // references; a fitting with none there is reported.
                                            Duct duct = (from Connector a in lcon[0].AllRefs.Cast<Connector>() where a.Owner is Duct select a).First().Owner as Duct;
                                            // The edge end points are read in symbol coordinates
                                            // and transformed next.
                                            XYZ sp = symbolEdge.GetEndPoint(0);
                                            XYZ ep = symbolEdge.GetEndPoint(1);
                                            // After the transform, both points are in model space,
                                            // matching the duct's geometry.
                                            sp = fittingTransform.OfPoint(sp);
                                            ep = fittingTransform.OfPoint(ep);
                                            Line fittingEdge = Line.CreateBound(sp, ep);
                                            // The duct's largest solid by surface area is taken as
                                            // its body.
                                            Solid solidDuct = duct.get_Geometry(options2).OfType<Solid>().OrderByDescending(delegate (Solid a) { return a.SurfaceArea; }).First();
                                            PlanarFace faceDuct = null;
                                            // There is no fallback here. When no duct face points
                                            // opposite connector 0, First throws and the fitting
                                            // is reported.
                                            faceDuct = (from PlanarFace ab in solidDuct.Faces.OfType<PlanarFace>()
                                                        where ab.GraphicsStyleId != null
                                                        select ab).ToList().FindAll(delegate (PlanarFace a) { return Math.Abs(Math.Abs(a.FaceNormal.AngleOnPlaneTo(lcon[0].CoordinateSystem.BasisZ, XYZ.BasisZ)) - Math.PI) < 0.01; }).First();
                                            // The first straight edge of the duct face's first
                                            // loop; when there is none, the AsCurve call throws
                                            // and lands in the catch.
                                            Line ductEdge = (from Edge a in (from EdgeArray a in faceDuct.EdgeLoops select a).FirstOrDefault() where a.AsCurve() is Line select a).FirstOrDefault().AsCurve() as Line;
                                            // Guards the case where an edge was found but its
                                            // curve is not a Line.
                                            if (ductEdge == null) continue;
                                            // The three flags use the same 0.1 rad tolerance
                                            // around π, 2π and zero as in whole-model mode.
                                            bool angleOfLineAndFaceIsTrueA = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ)) - Math.PI) < 0.1;
                                            bool angleOfLineAndFaceIsTrueB = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ)) - 2*Math.PI) < 0.1;
                                            bool angleOfLineAndFaceIsTrueC = Math.Abs(Math.Abs(fittingEdge.Direction.AngleOnPlaneTo(ductEdge.Direction, lcon[0].CoordinateSystem.BasisZ))) < 0.1;
                                            // Misaligned edges get the mirrored angle 2π − angle.
                                            // For rotace 30, this is 6.2832 − 0.5236 = 5.7596.
                                            if (!angleOfLineAndFaceIsTrueA && !angleOfLineAndFaceIsTrueB && !angleOfLineAndFaceIsTrueC)
                                            {
                                                try
                                                {
                                                    // Steering Angle gets the mirrored value; any
                                                    // failure is ignored.
                                                    Fitting.LookupParameter("Steering Angle").Set(2 * Math.PI - 0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                                }
                                                catch
                                                {
                                                }
                                                try
                                                {
                                                    Fitting.LookupParameter("Steering Angle 4").Set(2 * Math.PI - 0.017453292519943295 * int.Parse(Properties.Settings.Default.rotace));
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // Selection mode reports only the localized line with
                                            // the id, without a stack trace box.
                                            errormessage += Attributes.FromDictionary("L11") + " " + Fitting.Id.IntegerValue.ToString() + " " + Attributes.FromDictionary("L12") + Environment.NewLine;
                                        }
                                    }
                                    #endregion
                                    // Corrections for the instances that did not fail are
                                    // committed.
                                    transaction.Commit();
                                }
                            }
                        }
                    }
                    // All failures collected in either mode appear together in one information
                    // box.
                    if (errormessage != "")
                    {
                        // The box title is the literal word Information, not a localized key.
                        MessageBox.Show(errormessage, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // The final cleanup repeats the first one: every Void instance, including the
                    // new ones, is hidden in the active view, and those without a host are
                    // deleted.
                    using (Transaction transaction = new Transaction(document, "HideVoids"))
                    {
                        transaction.Start();
                        // Collected again after placement, so newly created voids are included.
                        List<FamilyInstance> FamilyInstancestodelete = (from FamilyInstance a in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)) select a).ToList().FindAll(delegate (FamilyInstance a)
                        {
                            return a.Name == "Void";
                        });
                        try
                        {
                            // Hiding failures are swallowed here too, so the deletion still runs.
                            uiDoc.ActiveView.HideElements((from a in FamilyInstancestodelete select a.Id).ToList());
                        }
                        catch { }
                        // Voids whose host is gone are removed; newly placed voids have a host and
                        // remain, hidden.
                        foreach (FamilyInstance fam in FamilyInstancestodelete.FindAll(delegate (FamilyInstance a)
                        { return a.Host == null; }))
                        {
                            document.Delete(fam.Id);
                        }
                        // Committing ends the command's edits; every transaction above has been
                        // committed by now.
                        transaction.Commit();
                    }
                    // Reached after either mode, including a selection mode with no ids.
                    return Result.Succeeded;
                    #endregion
                }
            }
            #endregion
            // Reached when the window did not report success, or when a fixed offset of zero was
            // chosen without ratio mode. All nested dispatcher frames are asked to exit before the
            // error box is shown.
            System.Windows.Threading.Dispatcher.ExitAllFrames();
            // The error box uses localized keys L14 and L3 with the Hand icon.
            MessageBox.Show(Attributes.FromDictionary("L14"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Hand );
            // Failed is returned after the first cleanup has been committed; hosted voids from
            // before the run remain, hidden.
            return Result.Failed;
        }
    }
}
