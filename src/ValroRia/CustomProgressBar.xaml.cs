/*
 * WPF window showing a progress bar and a text label that other code drives through public
 * methods. Each setter stores its value in a field and then uses Dispatcher.Invoke at Background
 * priority to run a small method on the window's UI thread that copies the field into the control,
 * so callers on other threads can update it; Invoke blocks until that method has run. Call SetMax
 * before Plus, since Plus only adds one to the current value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValroRia
{
    /// <summary>
    /// Interaction logic for CustomProgressBar.xaml
    /// </summary>
    public partial class CustomProgressBar : Window
    {
        public int maximum;
        public string textUp = "%";
        public CustomProgressBar()
        {
            InitializeComponent();
            
        }

        public void UpdateProg()
        {
            // WPF clamps Value to Maximum, so extra Plus calls past the maximum leave the bar
            // full.
            pBar.Value = pBar.Value + 1;
        }
        public void Max()
        {
            pBar.Maximum = maximum;
        }
        public void Plus()
        {
            try
            {
                this.pBar.Dispatcher.Invoke(
                    new System.Action(UpdateProg),
                    System.Windows.Threading.DispatcherPriority.Background);

            }
            catch (Exception ex)
            {
                // Failures are reported in a WinForms message box rather than thrown to the
                // caller.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        public void SetMax(int max)
        {
            try
            {
                // The field is written before Invoke because Max reads maximum on the UI thread.
                this.maximum = max;
                this.pBar.Dispatcher.Invoke(
                    new System.Action(Max),
                    System.Windows.Threading.DispatcherPriority.Background);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        public void textUpdate(string s)
        {
            try
            {
                this.textUp = s;
                this.text.Dispatcher.Invoke(
                    new System.Action(Text),
                    System.Windows.Threading.DispatcherPriority.Background);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        public void Text()
        {
            this.text.Content = textUp;
        }

        public void Reset()
        {
            try
            {
                this.pBar.Dispatcher.Invoke(
                    new System.Action(ResetVoid),
                    System.Windows.Threading.DispatcherPriority.Background);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        public void ResetVoid()
        {
            pBar.Value = 0;
        }
        public bool enabled = false;
        public void EnabledSwitch()
        {
            if (enabled)
            {
                this.IsEnabled = true;
            }
            else
            {
                this.IsEnabled = false;
            }
        }
        public void SetEnabled(bool b)
        {
            this.enabled = b;
            // Unlike the other setters, there is no catch here, so a dispatcher exception reaches
            // the caller.
            this.pBar.Dispatcher.Invoke(
                    new System.Action(EnabledSwitch),
                    System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
