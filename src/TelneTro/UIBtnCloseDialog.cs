/*
 * Declares a close-dialog button type that adds no behaviour to UIBtnChangePanel.
 */
using TelneTro;

namespace TelneTro
{
	public class UIBtnCloseDialog : UIBtnChangePanel
	{
		public UIBtnCloseDialog()
		{
		}
	}
}
