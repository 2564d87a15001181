/*
 * Declares a void callback type taking a sender object and ParameterEventArgs, in the standard
 * .NET event-handler shape.
 */
namespace App
{
	public delegate void ChangeHandler(object sender, ParameterEventArgs args);
}
