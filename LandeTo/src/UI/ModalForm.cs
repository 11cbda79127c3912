/*
 * Base for the client's dialog windows. Because KeyPreview is set in the designer, pressing Escape
 * anywhere in a derived form closes it.
 */
using System.Windows.Forms;

namespace LandeTo.UI
{
	/// <summary>
	/// ModalForm
	/// </summary>
	public partial class ModalForm : BaseForm
	{
		/// <summary>
		/// ModalForm
		/// </summary>
		public ModalForm()
		{
			InitializeComponent();
		}

		private void ModalForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}
	}
}
