/*
 * Shows a single modal error dialog with a fixed multi-line message and returns when the user
 * dismisses it, ending the program.
 */
using System.Windows;
using System.Windows.Forms;

public class voidedWarranty
{

    static void Main()
	{
		string message = "This DBConnect Installation has been customized to allow for expanded functionality.\n";
		message = message + "Because of this, the DBConnect user interface has been disabled.\n";
		// The bare newline leaves a blank line before the final sentence of the dialog text.
		message = message + "\n";
		message = message + "DBConnect has been replaced with ZBConnect";

		string caption = "ZBConnect";

		MessageBoxButtons button = MessageBoxButtons.OK;
		MessageBoxIcon icon = MessageBoxIcon.Error;

		MessageBox.Show(message, caption, button, icon, MessageBoxDefaultButton.Button1);
	}
}
