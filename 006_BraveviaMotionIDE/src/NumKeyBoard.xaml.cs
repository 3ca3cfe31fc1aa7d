/*
 * On-screen keypad that types into a TextBox found through its parent grids. The first key pressed
 * replaces the box text; later keys append their caption, or remove the last character for Back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// NumKeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class NumKeyBoard : UserControl
    {
        TextBox box = null;

        /// <summary>
        /// Stays zero until the first key press, so that press overwrites the box text instead of
        /// editing it.
        /// </summary>
        private Int32 i = 0;


        public NumKeyBoard()
        {
            InitializeComponent();
        }



        private void PART_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.box == null)
                {
                    // Expects this control inside a Grid whose parent Grid holds the target
                    // TextBox as its second child.
                    var keypadGrid = (Grid)this.Parent;
                    var outerGrid = (Grid)keypadGrid.Parent;
                    var outerChildren = outerGrid.Children;
                    box = outerChildren[1] as TextBox;
                }
                var keyButton = (Button)sender;
                String keyText = keyButton.Content.ToString();
                String boxText = box.Text.ToString();
                if (keyText == "Back")
                {
                    // A first press of Back clears the box entirely.
                    if (i == 0)
                    {
                        box.Text = "";
                        i++;
                    }
                    else
                    {
                        // Skips empty text, where Substring would get a length of -1.
                        if (boxText.Length > 0)
                        {
                            this.box.Text = this.box.Text.Substring(0, boxText.Length - 1);
                        }
                        
                    }
                }
                else
                {
                    // With "12" showing, pressing "5" then "3" gives "5", then "53".
                    if (i == 0)
                    {
                        box.Text = keyText;
                        i++;
                    }
                    else
                    {
                        box.Text = box.Text + keyText;
                    }
                    
                }
            }
            catch (Exception)
            {
                
                
            }
                
            

        }
    }
}
