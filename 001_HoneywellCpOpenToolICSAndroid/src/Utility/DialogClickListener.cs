/*
 * Button outcomes for checkout result dialogs, and a listener that receives CheckoutTestDetails on
 * save or only the outcome on cancel.
 */
namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
	/// <summary>
	/// Each result (pass, fail, unable, not required) has one save value and one cancel value.
	/// </summary>
	public enum DialogInterfaceClick
	{
		PassSave,
		PassCancel,
		FailSave,
		FailCancel,
		UnableSave,
		UnableCancel,
		NotRequiredSave,
		NotRequiredCancel
	}

	public interface IDialogClickListener
	{
		void OnPositiveButtonClick(CheckoutTestDetails checkoutTestDetails);


		void OnNegativeButtonClick(DialogInterfaceClick i);
	}
}
