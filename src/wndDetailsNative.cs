/*
 * A dialog that shows any object in a property grid with its toolbar hidden; the constructor
 * builds the controls and then hands the object to the grid through the write-only Object
 * property.
 */
using System;
using System.Windows.Forms;

namespace ImportCommServDB
{
    /// <summary>
    /// Represents a simple form that allows a properties object to be passed to it and shown
    /// in a property grid and allows the user to review the details of the selected object
    /// </summary>
    public partial class wndDetailsNative : Form
    {
        /// <summary>
        /// Constructs a new WndDetailsNative object and sets the object to display in the
        /// property grid
        /// </summary>
        /// <param name="obj">The object to display in the property grid</param>
        public wndDetailsNative(object obj)
        {
            InitializeComponent();
            // Must come after InitializeComponent, because the setter writes to pgDetails, which
            // is null until the controls are built.
            Object = obj;
        }

        /// <summary>
        /// Sets the object for the property grid to display
        /// </summary>
        public object Object
        {
            set
            {
                pgDetails.SelectedObject = value;
            }
        }
    }
}
