using System;
using System.Reflection;
using System.Windows.Forms;

namespace ImportCommServDB
{
    /// <summary>
    /// Shows the program's title, version, company and copyright from its assembly attributes
    /// </summary>
    public partial class wndAboutBox : Form
    {
        public wndAboutBox()
        {
            InitializeComponent();
            Text = string.Format("About {0}", AssemblyTitle);
            lblTitle.Text = AssemblyTitle;
            lblVersion.Text = string.Format("Version {0}", AssemblyVersion);
            lblCompany.Text = AssemblyCompany;
            lblCopyright.Text = AssemblyCopyright;
        }

        /// <summary>
        /// Returns the first attribute of type T on the executing assembly, or null when there is
        /// none, which the properties below turn into their fallback values.
        /// </summary>
        private static T Attribute<T>() where T : Attribute
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            return attributes.Length == 0 ? null : (T)attributes[0];
        }

        public string AssemblyTitle
        {
            get
            {
                AssemblyTitleAttribute title = Attribute<AssemblyTitleAttribute>();
                return title == null ? Assembly.GetExecutingAssembly().GetName().Name : title.Title;
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string AssemblyCompany
        {
            get
            {
                AssemblyCompanyAttribute company = Attribute<AssemblyCompanyAttribute>();
                return company == null ? string.Empty : company.Company;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                AssemblyCopyrightAttribute copyright = Attribute<AssemblyCopyrightAttribute>();
                return copyright == null ? string.Empty : copyright.Copyright;
            }
        }
    }
}
