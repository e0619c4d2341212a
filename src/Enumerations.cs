namespace Ribbonisor
{
    /// <summary>
    /// The numeric values of DisplayTypes are part of the contract; EMPTY stands for no page kind
    /// and has no settings fields.
    /// </summary>
    public class Enumerations
    {
        public enum DisplayTypes
        {
            Liste = 0,
            NewForm = 1,
            DispForm = 2,
            EditForm = 3,
            EMPTY = 4
        }
    }

    /// <summary>
    /// The tones of Globals.AddStatusmessageToPage: Error shows red, Warning yellow.
    /// </summary>
    public enum StatusTone
    {
        Error = 0,
        Warning = 2
    }
}
