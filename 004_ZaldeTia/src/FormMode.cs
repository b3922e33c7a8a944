/*
 * The two modes a form can be shown in: basic or dialog.
 */
namespace ZaldeTia
{
    public enum FormMode
    {
        BASIC, DIALOG
    }
}
