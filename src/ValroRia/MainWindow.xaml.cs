/*
 * Runs a Revit dialog that gathers ducts, duct fittings and duct accessories along with the values
 * for a later step: a preview diameter, a rotation and an offset given in mm, inches or percent.
 * Selected element ids and every entered value are written to the application Settings, and the
 * preview code reads them back from there, so the text boxes and Settings have to stay in step.
 * Key handlers redraw a canvas preview. OverCount turns an offset into a Y position on a 250-unit
 * scale, MathLine draws the circle's chord at that height, and the rotation transforms tilt it.
 * Start, Cancel and Esc all close the window, set the static success flag and exit all dispatcher
 * frames.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using ZenneDex.Methods;
using ValroRia.Properties;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using Autodesk.Revit.DB.Mechanical;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using TextBox = System.Windows.Controls.TextBox;
using Settings = ValroRia.Properties.Settings;

namespace ValroRia
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// This window only writes this flag: false on Cancel or Esc, and true on Start after the
		/// settings are saved.
		/// </summary>
		public static bool success;
		/// <summary>
		/// The Revit document view used for picking, highlighting and looking up elements; it is
		/// set once in the constructor.
		/// </summary>
		public UIDocument uidoc;

		/// <summary>
		/// Merges the dictionary held by App.dict into this window's resources so its entries
		/// resolve here.
		/// </summary>
		private void SetLanguage()
		{
			Resources.MergedDictionaries.Add(App.dict);
		}

		


		/// <summary>
		/// Seeds Settings.ListElementu from the current Revit selection and fills empty settings
		/// with defaults. It then loads the saved values into the text boxes and converts them to
		/// the chosen unit system.
		/// </summary>
		public MainWindow(UIDocument uiD)
		{
			
			uidoc = uiD;


			InitializeComponent();

			string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			Title = "Ixvelix - Model Maker / "+ version;
			SetLanguage();

			Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;

			if (selection.GetElementIds().Count() >= 1)
			{
				List<Element> selectedElements = selection.GetElementIds().Select(a => uidoc.Document.GetElement(a)).ToList();

				// Keeps only ducts and family instances in the duct fitting or duct accessory
				// categories, and narrows the Revit selection to match.
				List<Element> elementiKeOznaceni = new List<Element>();
				elementiKeOznaceni.AddRange(selectedElements.FindAll(a => a is Duct));
				elementiKeOznaceni.AddRange(selectedElements.FindAll(a => a is FamilyInstance && (a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting || a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory)));

				uidoc.ShowElements(elementiKeOznaceni.Select(a => a.Id).ToList());
				uidoc.Selection.SetElementIds(elementiKeOznaceni.Select(a => a.Id).ToList());
				uidoc.RefreshActiveView();

				elementiKeOznaceni.RemoveAll(a => a.Id == null);

				// The ids are stored as integer values and saved straight away.
				Settings.Default.ListElementu = elementiKeOznaceni.Select(a => a.Id.IntegerValue).ToList();
				Settings.Default.Save();
			}
			else
			{
				// With nothing selected the stored list is emptied; the Save below writes it
				// together with the defaults.
				Settings.Default.ListElementu = new List<int>();
			}
			this.PreviewKeyDown += new KeyEventHandler(HandleEsc);

			//ošetření chyb s proměnými v načítání a ukládání nastavení

			

			if (String.IsNullOrEmpty(Settings.Default.Nahled))
			{
				// Empty settings get defaults before anything reads them: a preview diameter of
				// 250, a rotation of 0 and an offset of 125.
				Settings.Default.Nahled = "250";
			}
			if (String.IsNullOrEmpty(Settings.Default.rotace))
			{
				Settings.Default.rotace = "0";
			}
			if (String.IsNullOrEmpty(Settings.Default.odsazeni))
			{
				Settings.Default.odsazeni = "125";
			}

			Settings.Default.Save();


			// The label text carries the unit: in percent mode its mm is swapped for %, otherwise
			// % goes back to mm.
			if (Settings.Default.Pomer == true)
			{
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("mm", "%"); ;
			}
			else
			{
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("%", "mm");
			}

			tBox_PrumerNahled.Text = Settings.Default.Nahled;
			tBox_Rotace.Text = Settings.Default.rotace;
			// Percent and absolute offsets live in separate settings, so switching modes never
			// reads one as the other.
			if (Settings.Default.Pomer == true)
			{
				tBox_Vyska.Text = Settings.Default.odsazeniPomer;
			}
			else
			{
				tBox_Vyska.Text = Settings.Default.odsazeni;		
			}
			Rbtn1.IsChecked = Settings.Default.Metric;
			Rbtn2.IsChecked = !Settings.Default.Metric;
			// Converts the loaded texts to the selected units, e.g. a saved offset of 125 shown as
			// imperial becomes 4 59/64".
			MetricImperial(true);

			// In metric mode, a preview diameter that still holds foot or inch marks becomes whole
			// millimetres.
			if (Rbtn1.IsChecked == true)
			{
				if (tBox_PrumerNahled.Text.Contains("'") || tBox_PrumerNahled.Text.Contains("\""))
				{
					
					//přemění nahled na mm
					double doubleInMetric = ConvertImperialToMetric(tBox_PrumerNahled.Text);
					tBox_PrumerNahled.Text = (CCMath.Round(doubleInMetric*1000, 0)).ToString();
				}
			}
			Settings.Default.Save();
		}

		/// <summary>
		/// Esc ends the dialog the same way as Cancel. Space is swallowed everywhere except the
		/// preview and offset boxes, where imperial text such as 4 59/64" needs it.
		/// </summary>
		private void HandleEsc(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				success = false;
				Close();
				Dispatcher.ExitAllFrames();
			}
			else if ((e.Key == Key.Space) && (e.OriginalSource != tBox_PrumerNahled && e.OriginalSource != tBox_Vyska)) //mezerník je povolen jen v textboxech náhledu a odsazení
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Rotates the preview geometry by the typed angle in whole degrees. It redraws only when
		/// the offset box is also filled, because MathLine needs an offset.
		/// </summary>
		private void TBox_Rotace_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Escape)
			{
				TextBox textbox1 = sender as TextBox;

				if (String.IsNullOrEmpty(tBox_Vyska.Text) == false)
				{
					string textBoxValue = textbox1.Text;

					if (String.IsNullOrEmpty(textBoxValue) == false)
					{
						int intTextBoxValue = int.Parse(textBoxValue);

						MathLine(tBox_Vyska.Text);
						rotation_geometry.Angle = intTextBoxValue;						
					}
				}
			}		
		}
		/// <summary>
		/// Rejects typed text containing any character other than digits, slash, space, inch mark
		/// or foot mark, so feet-inch-fraction values can be typed.
		/// </summary>
		private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			e.Handled = new Regex("[^0-9/ \"']+").IsMatch(e.Text);
		}
		/// <summary>
		/// Admits digits only, with no sign or decimal point.
		/// </summary>
		private void TextBox_PreviewTextInput2(object sender, TextCompositionEventArgs e)
		{
			e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
		}
		/// <summary>
		/// In percent mode, values above 100 are cut to 100 and the caret moves to the end so
		/// typing carries on after the replaced text. The chord line and the rectangle's top edge
		/// then follow the new offset.
		/// </summary>
		private void TBox_Vyska_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Escape)
			{

				TextBox textbox1 = sender as TextBox;

				if (String.IsNullOrEmpty(tBox_Vyska.Text) == false)
				{
					if (chB_Pomer.IsChecked == true)
					{
						if (textbox1.Text.TryParseUniversal() > 100)
						{
							textbox1.Text = "100";
							textbox1.CaretIndex = textbox1.Text.Count();
						}
					}
					string textBoxValue = textbox1.Text;

					if (String.IsNullOrEmpty(textBoxValue) == false)
					{
						MathLine(textBoxValue);

						rect_geometry.Rect = new Rect(0,
							OverCount(textBoxValue),
							300,
							300);
					}
				}
			}
		}

		/// <summary>
		/// Places the preview line as the chord of a circle centred at half the ellipse's width and
		/// height, with a radius of half its width, at height OverCount(odsazeni). Because r equals
		/// stred1, c reduces to (y − stred2)², and the roots are stred1 ± √(stred1² − (y −
		/// stred2)²). Example: a 250 by 250 ellipse with y = 50 gives 125 ± 100, so the line runs
		/// from 25 to 225.
		/// </summary>
		public void MathLine(string odsazeni)
		{
			//Pokud je hodnota v inchích převede ji na mm
			if (odsazeni.Contains("'") || odsazeni.Contains("\""))
			{

				odsazeni = (CCMath.Round(ConvertImperialToMetric(odsazeni) * 1000, 0)).ToString();
			}

			//poloměr vnějšího kruhu
			double stred1 = (elipse.Width / 2);

			//poloměr vnitřního kruhu
			double stred2 = (elipse.Height / 2);

			//hodnota od spodu šířku kruhu
			double y = OverCount(odsazeni);

			//poloměr čáry (půlka šířky kruhu)
			double r = (elipse.Width / 2);

			//Vytvoření pythagorovy věty pro získání bodu ve který čára protíná vnitřní kruh

			//stred2 využívám jako a + b
			//b		= od spodní hrany kruhu k danné pozici
			//a		= vždy polovina šířky kruhu (je-li kruh menší než čára vůbec to neřeší)

			//c		= poloměr čáry které získáme ze šířky kruhu

			double a = 1;
			double b = -(2 * stred1);
			double c = Math.Abs(Math.Pow(y - stred2, 2) + Math.Pow(stred1, 2)) - Math.Pow(r, 2);
			double x1 = (-b + Math.Pow(Math.Pow(b,2) - (4 * a * c),0.5)) / (2 * a);
			double x2 = (-b - Math.Pow(Math.Pow(b, 2) - (4 * a * c), 0.5)) / (2 * a);

			// A height outside the circle makes the square root's argument negative and both roots
			// NaN; the line then spans the fixed 0 to 250 width.
			if (double.IsNaN(x2))
			{
				line.X1 = 0;
			}
			else
			{
				line.X1 = x2;
			}
			if (double.IsNaN(x1))
			{
				line.X2 = 250;
			}
			else
			{
				line.X2 = x1;
			}
			line.Y1 = OverCount(odsazeni);
			line.Y2 = OverCount(odsazeni);

			//pokud nemá hodnotu zobrazí se 0
			if (String.IsNullOrEmpty(tBox_Rotace.Text))
			{
				try
				{
					rotation_line.Angle = Properties.Settings.Default.rotace.TryParseUniversal();
				}
				catch
				{
					rotation_line.Angle = 0;
				}
			}

			//pokud má hodnotu zobrazí se
			else
			{
				rotation_line.Angle = tBox_Rotace.Text.TryParseUniversal();
			}
		}

		/// <summary>
		/// Choosing all elements disables the element and system pick buttons and their labels;
		/// unchecking enables them again.
		/// </summary>
		private void ChB_ChooseAll_CheckUncheck(object sender, RoutedEventArgs e)
		{
			if ((sender as CheckBox).IsChecked == true)
			{
				btn_ChoosePrvky.IsEnabled = false;
				btn_ChooseSystem.IsEnabled = false;
				label_prvky.IsEnabled = false;
				label_system.IsEnabled = false;
			}
			else
			{
				btn_ChoosePrvky.IsEnabled = true;
				btn_ChooseSystem.IsEnabled = true;
				label_prvky.IsEnabled = true;
				label_system.IsEnabled = true;
			}
		}

		/// <summary>
		/// Returns a length in Revit's internal feet as text. Imperial input goes through
		/// ConvertImperialToMetric with tofeet, and anything else is read as mm and divided by
		/// 304.8, so "304.8" gives "1" and "6\"" gives "0.5".
		/// </summary>
		public static string ValueIfFromImperialormmToFoots(string imperial)
		{
			//from input in inches to Revit feet
			if (imperial.Contains("'") || imperial.Contains("\"") || imperial.Contains("/"))
			{
				double doubleInMetric = ConvertImperialToMetric(imperial, true);
				return doubleInMetric.ToString();
			}
			else //from input in mm to Revit feet
			{
				return ((imperial.TryParseUniversal() / 304.8)).ToString();
			}
			
		}
		

		/// <summary>
		/// Imperial text becomes millimetres rounded by CCMath.Round to 0 digits; "6\"" gives 152.4
		/// before rounding. Text with no foot mark, inch mark or slash is returned unchanged.
		/// </summary>
		public static string ValueIfFromImperialToMetric(string imperial)
		{
			//from input in inches to revit mm

			if (imperial.Contains("'") || imperial.Contains("\"") || imperial.Contains("/") )
			{
				return CCMath.Round(ConvertImperialToMetric(imperial) * 1000, 0).ToString();
			}

			return imperial;
		}

		/// <summary>
		/// Switching to percent turns an imperial offset into mm and caps it at 100. Switching back
		/// in metric mode only relabels. In imperial mode the number is also rewritten as inch
		/// text, so 50 becomes 1 31/32".
		/// </summary>
		private void chB_Pomer_CheckUncheck(object sender, RoutedEventArgs e)
		{
			if ((sender as CheckBox).IsChecked == true)
			{
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("inch", "%");
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("mm", "%");

				tBox_Vyska.Text = ValueIfFromImperialToMetric(tBox_Vyska.Text);

				if (tBox_Vyska.Text.TryParseUniversal() > 100) // u %
				{
					tBox_Vyska.Text = "100";
				}
			}
			else if (Rbtn1.IsChecked == true)
			{
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("%", "mm");
			}
			else
			{
				label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("%", "inch");
				tBox_Vyska.Text = ConvertMetricToImperial(tBox_Vyska.Text.TryParseUniversal());
			}
			// Redraws for the converted value; OverCount also reads chB_Pomer, so this has to
			// follow the mode change.
			MathLine(tBox_Vyska.Text);
			rect_geometry.Rect = new Rect(0,
				OverCount(tBox_Vyska.Text),
				300,
				300);
		}

		private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			success = false;
			Close();
			Dispatcher.ExitAllFrames();
		}

		/// <summary>
		/// Saves every entry. An empty offset falls back to 50 in percent mode or 125 otherwise,
		/// and which offset setting is written depends on Settings.Pomer rather than on the
		/// checkbox.
		/// </summary>
		private void Btn_Start_Click(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.rotace = tBox_Rotace.Text;
			if (Properties.Settings.Default.Pomer == true)
			{
				Properties.Settings.Default.odsazeniPomer = tBox_Vyska.Text != "" ? tBox_Vyska.Text : "50";
			}
			else
			{
				Properties.Settings.Default.odsazeni = tBox_Vyska.Text != "" ? tBox_Vyska.Text : "125";		
			}
			
			Properties.Settings.Default.Nahled = tBox_PrumerNahled.Text;
			Properties.Settings.Default.Metric = Rbtn1.IsChecked.Value;
			Properties.Settings.Default.Save();

			success = true;
			Close();
			Dispatcher.ExitAllFrames();
		}

		/// <summary>
		/// Hides the dialog so the user can pick in Revit. Cancelling the pick throws, which the
		/// catch turns into the L61 message, and the window is shown again on every path.
		/// </summary>
		private void Btn_ChoosePrvky_Click(object sender, RoutedEventArgs e)
		{
			Visibility = Visibility.Hidden;

			try
			{

				List<Reference> reference = uidoc.Selection.PickObjects(ObjectType.Element).ToList();

				if (reference == null)
				{
					MessageBox.Show(Attributes.FromDictionary("L61"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					// Uses the same filtering as the constructor: ducts, duct fittings and duct
					// accessories only.
					List<Element> selectedElements = reference.Select(a => uidoc.Document.GetElement(a)).ToList();

					List<Element> elementiKeOznaceni = new List<Element>();
					elementiKeOznaceni.AddRange(selectedElements.FindAll(a => a is Duct));
					elementiKeOznaceni.AddRange(selectedElements.FindAll(a => a is FamilyInstance && (a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting || a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory)));


					uidoc.ShowElements(elementiKeOznaceni.Select(a => a.Id).ToList());
					uidoc.Selection.SetElementIds(elementiKeOznaceni.Select(a => a.Id).ToList());
					uidoc.RefreshActiveView();

					elementiKeOznaceni.RemoveAll(a => a.Id == null);

					
					Settings.Default.ListElementu = elementiKeOznaceni.Select(a => a.Id.IntegerValue).ToList();
					Settings.Default.Save();
				}
			}
			catch
			{
				MessageBox.Show(Attributes.FromDictionary("L61"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
			}

			Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Picks one element and collects every duct, duct fitting and duct accessory in its
		/// system. Ducts are matched by MEPSystem id, and family instances by the system of their
		/// first connector. Any exception, including a cancelled pick or a picked element with no
		/// system, shows the L62 message instead.
		/// </summary>
		private void Btn_ChooseSystem_Click(object sender, RoutedEventArgs e)
		{
			Visibility = Visibility.Hidden;

			try
			{
				Reference reference = uidoc.Selection.PickObject(ObjectType.Element);

				if (reference == null)
				{
					MessageBox.Show(Attributes.FromDictionary("L61"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					List<Element> elementiKeOznaceni = new List<Element>();

					List<Duct> allDucts = new FilteredElementCollector(uidoc.Document).OfClass(typeof(Duct)).Cast<Duct>().ToList();
					// Ducts in no system are dropped too, as they belong to none of the systems below.
					allDucts.RemoveAll(a => a.MEPSystem == null);
					List<FamilyInstance> allFI = new FilteredElementCollector(uidoc.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
					allFI = allFI.FindAll(a => a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting || a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory);
					// Fittings and accessories whose first connector has no system are dropped so
					// that the comparisons below can read its id.
					allFI.RemoveAll(a => (a.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem == null);

					Element oznacenyPrvek = uidoc.Document.GetElement(reference);
					View v = uidoc.ActiveView;
					UIView activeUIView = uidoc.GetOpenUIViews().ToList().FirstOrDefault(a => a.ViewId.IntegerValue == v.Id.IntegerValue);

					// A picked element of any other kind adds nothing, which leaves an empty
					// selection and an empty id list.
					if (oznacenyPrvek is Duct)
					{
						Duct d = oznacenyPrvek as Duct;
						elementiKeOznaceni.AddRange(allDucts.FindAll(a => a.MEPSystem.Id.IntegerValue == d.MEPSystem.Id.IntegerValue));
						elementiKeOznaceni.AddRange(allFI.FindAll(a => (a.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem.Id.IntegerValue == d.MEPSystem.Id.IntegerValue));
					}
					else if (oznacenyPrvek is FamilyInstance)
					{
						FamilyInstance f = oznacenyPrvek as FamilyInstance;

						int system = (f.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem.Id.IntegerValue;

						elementiKeOznaceni.AddRange(allDucts.FindAll(a => a.MEPSystem.Id.IntegerValue == system));
						elementiKeOznaceni.AddRange(allFI.FindAll(a => (a.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem.Id.IntegerValue == system));
					}

					uidoc.ShowElements(elementiKeOznaceni.Select(a => a.Id).ToList());
					uidoc.Selection.SetElementIds(elementiKeOznaceni.Select(a => a.Id).ToList());
					uidoc.RefreshActiveView();

					elementiKeOznaceni.RemoveAll(a => a.Id == null);
					Settings.Default.ListElementu = elementiKeOznaceni.Select(a => a.Id.IntegerValue).ToList();
					Settings.Default.Save();
				}
			}
			catch
			{
				MessageBox.Show(Attributes.FromDictionary("L62"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
			}

			Visibility = Visibility.Visible;
		}

		
		/// <summary>
		/// Maps an offset to a Y coordinate on a 250-unit preview, measured from the top. The
		/// offset is scaled by 250 over the preview diameter read from Settings.Nahled, not from
		/// the text box, so with a diameter of 250 an offset of 125 gives 250 − 125 = 125. In
		/// percent mode the diameter cancels out: 50 % gives (250/d·50)/100·d = 125 for any nonzero
		/// d.
		/// </summary>
		public double OverCount(string value)
		{
			double NahledPrumer = 250, radek = 0;

			//Pokud je hodnota v inchích převede ji na mm
			if (value.Contains("'") || value.Contains("\""))
			{

				value = (CCMath.Round(ConvertImperialToMetric(value) * 1000, 0)).ToString();
			}


			if (!string.IsNullOrEmpty(Properties.Settings.Default.Nahled)) //pokud není prázdný
			{
				if (Properties.Settings.Default.Nahled.Contains("'") || Properties.Settings.Default.Nahled.Contains("\"")) //pokud obsahuje ' a "
				{
					NahledPrumer = CCMath.Round(ConvertImperialToMetric(Properties.Settings.Default.Nahled) * 1000, 0); //převede
				}
				else //jinak uloží double
				{
					NahledPrumer = (String.IsNullOrEmpty(Properties.Settings.Default.Nahled) ? "250" : Properties.Settings.Default.Nahled).TryParseUniversal();
				}
			}

			double odsazeni = value.TryParseUniversal();

			// A zero diameter skips the division and scales the offset by 250.
			if (NahledPrumer == 0)
			{
				radek = 250 * odsazeni;
			}
			else
			{
				radek = (250 / NahledPrumer) * odsazeni;
			}
			
			if (chB_Pomer.IsChecked == true)
			{
				radek = CCMath.Round(((radek) / 100) * NahledPrumer, 5);
			}

			return 250 - radek;
		}

		/// <summary>
		/// Saves the preview diameter on each key press because OverCount reads it from Settings;
		/// any exception during the redraw is ignored.
		/// </summary>
		private void TBox_PrumerNahled_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Escape)
			{
				try
				{


					TextBox textbox1 = (sender) as TextBox;

					if (String.IsNullOrEmpty(tBox_Vyska.Text) == false)
					{
						Properties.Settings.Default.Nahled = textbox1.Text;
						Properties.Settings.Default.Save();

						MathLine(tBox_Vyska.Text);

						rect_geometry.Rect = new Rect(0,
							OverCount(tBox_Vyska.Text),
							300,
							300);
					}
				}
				catch (Exception)
				{

				}
			}
		}

		/// <summary>
		/// Draws the preview from the saved settings alone. WPF raises Initialized while
		/// InitializeComponent runs, before the constructor fills the text boxes.
		/// </summary>
		private void Window_Initialized(object sender, EventArgs e)
		{
			rotation_geometry.Angle = Properties.Settings.Default.rotace.TryParseUniversal();

			
			if (Properties.Settings.Default.Pomer == true)
			{
				MathLine(Properties.Settings.Default.odsazeniPomer);
			}
			else
			{
				MathLine(Properties.Settings.Default.odsazeni);
			}

			if (Properties.Settings.Default.Pomer == true)
			{
				rect_geometry.Rect = new Rect(0,
					OverCount(Settings.Default.odsazeniPomer),
					300,
					300);
			}
			else
			{
				rect_geometry.Rect = new Rect(0,
					OverCount(Settings.Default.odsazeni),
					300,
					300);
			}
		}

		/// <summary>
		/// Closing by any route ends the dispatcher frames the same way as the buttons do.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			Dispatcher.ExitAllFrames();
		}

		private void Rbtn_change(object sender, RoutedEventArgs e)
		{
			MetricImperial();
		}


		/// <summary>
		/// Formats millimetres as inches plus a fraction; dividing by 304.8 gives feet. For
		/// example, 125 mm is 0.4101 ft: 0 ft and 4 in, with 0.9213 in left over, which
		/// FindNearestFraction turns into 59/64, giving "4 59/64\"". The feet are folded back into
		/// the inch count.
		/// </summary>
		private string ConvertMetricToImperial(double milimetry)
		{
			double totalInches = milimetry / 304.8;

			int feet = (int)Math.Floor(totalInches); // Použití zaokrouhlení dolů
			int inches = (int)Math.Floor((totalInches - feet) * 12); // Použití zaokrouhlení dolů
			double remainingInches = (totalInches - feet - (inches / 12.0)) * 12;

			
			string nearestFraction = FindNearestFraction(remainingInches);

			
			return $"{feet * 12 + inches} {nearestFraction}\"";
		}
		/// <summary>
		/// Rounds to the nearest 1/256 inch, then reduces by the largest power of two that divides
		/// it, since each later divisor that fits overwrites the earlier result. 0.9213 gives
		/// 236/256, which divides by 4 but not 8, so 59/64. Zero gives "0/1" and a full 256 gives
		/// "1/1"; ConvertImperialToMetric reads both back.
		/// </summary>
		private string FindNearestFraction(double inches)
		{
			int x = (int)Math.Round(inches * 256);
			int n = 256;
			int y = x;

			int[] divisors = { 2, 4, 8, 16, 32, 64, 128, 256 };

			foreach (var divisor in divisors)
			{
				if (x % divisor == 0)
				{
					n = 256 / divisor;
					y = x / divisor;
				}
			}

			return $"{y}/{n}";
		}

		/// <summary>
		/// Converts the offset (except in percent mode) and the preview diameter to the chosen
		/// system. Imperial mode first normalises to mm and then formats as inches, so a value that
		/// is already imperial is converted round trip, up to rounding, instead of being read as
		/// mm.
		/// </summary>
		private void MetricImperial(bool defaultSet = false)
		{
			if (chB_Pomer.IsChecked != true)
			{
				if (Rbtn1.IsChecked == true)//metric
				{
					label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("inch", "mm");
					tBox_Vyska.Text = ValueIfFromImperialToMetric(tBox_Vyska.Text);
				}
				else //imperial
				{
					label_Odsazeni.Content = (label_Odsazeni.Content as string).Replace("mm", "inch");
					tBox_Vyska.Text = ValueIfFromImperialToMetric(tBox_Vyska.Text);
					tBox_Vyska.Text = ConvertMetricToImperial(tBox_Vyska.Text.TryParseUniversal());
				}
			}

			if (Rbtn1.IsChecked == true)
			{
				lbl1.Content = (lbl1.Content as string).Replace("inch", "mm");
				tBox_PrumerNahled.Text = ValueIfFromImperialToMetric(tBox_PrumerNahled.Text);
			}
			else
			{
				lbl1.Content = (lbl1.Content as string).Replace("mm", "inch");
				tBox_PrumerNahled.Text = ValueIfFromImperialToMetric(tBox_PrumerNahled.Text);
				tBox_PrumerNahled.Text = ConvertMetricToImperial(tBox_PrumerNahled.Text.TryParseUniversal());
			}
		}

		/// <summary>
		/// Parses text such as "3' 6 1/2\"" as 3 ft, 6 in and 1/2 in, which makes 42.5 in: 1.0795
		/// m, or 3.5417 ft with tofeet; "3'" alone is 3 ft. Text with no foot mark, inch mark or
		/// slash yields 0, and so does text that cannot be read.
		/// </summary>
		private static double ConvertImperialToMetric(string input, bool tofeet = false)
		{
			try
			{
				// Rozdělení zadaného řetězce
				string[] parts = input.Split('\'');

				// Extrahování stop a palců
				string feetPart = null;
				string inchesPart = null;
				double feet = 0;  // Počet stop

				// A single foot mark splits feet from the rest, so "3' 6 1/2\"" gives feet "3" and
				// inches "6 1/2".
				if (parts.Length == 2)
				{
					feetPart = parts[0].Trim();
					inchesPart = parts[1].Replace("\"", "").Trim();
					// Parsing uses the invariant culture, so a decimal comma throws and the method
					// returns 0.
					feet = double.Parse(feetPart, CultureInfo.InvariantCulture);
				}
				else
				{
					// Pokud není zadaná žádná část pro stopy
					feetPart = parts[0].Trim();
					// Without a foot mark, only text with an inch mark or slash is read as inches;
					// a plain number leaves inchesPart null.
					if (feetPart.Contains("\"") || feetPart.Contains('/'))
					{
						inchesPart = feetPart.Replace("\"", "").Trim();
					}
				}

				// Extrahování celých palců a zlomků ze zbytku
				double inches = 0;
				double fractionalInches = 0;

				if (!String.IsNullOrEmpty(inchesPart))
				{
					// Spaces separate whole inches from the fraction. A single token is either a
					// fraction or whole inches; with two or more tokens, only the first two are
					// read.
					string[] inchesWithFraction = inchesPart.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

					if (inchesWithFraction.Length == 1 && inchesWithFraction[0].Contains('/'))
					{
						string[] fraction = inchesWithFraction[0].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
						double numerator = double.Parse(fraction[0], CultureInfo.InvariantCulture);
						double denominator = double.Parse(fraction[1], CultureInfo.InvariantCulture);
						fractionalInches = numerator / denominator;
					}
					else if (inchesWithFraction.Length == 1 && !inchesWithFraction[0].Contains('/'))
					{
						inches = double.Parse(inchesWithFraction[0], CultureInfo.InvariantCulture);
					}
					else
					{
						inches = double.Parse(inchesWithFraction[0], CultureInfo.InvariantCulture);
						string[] fraction = inchesWithFraction[1].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
						double numerator = double.Parse(fraction[0], CultureInfo.InvariantCulture);
						double denominator = double.Parse(fraction[1], CultureInfo.InvariantCulture);
						fractionalInches = numerator / denominator;
					}
				}

				// Celkový počet palců
				double totalInches = feet * 12 + inches + fractionalInches;

				// Převod palců na metry
				double valueInMetric = totalInches * 0.0254;

				if (tofeet)
				{
					// Převod palců na stopy
					return totalInches / 12;
				}
				else
				{
					// Metres are returned unless tofeet asked for feet.
					return valueInMetric;
				}
			}
			catch (Exception) { return 0; }
		}
	}
}
