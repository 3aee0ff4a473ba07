namespace Zalrevel.Behaviors
{
    /// <summary>
    /// Enum which contains the types of selection for menu items
    /// </summary>
    public enum MenuItemSelectionType
    {
        /// <summary>
        /// Use CheckBox for selection 
        /// </summary>
        CheckBox,

        /// <summary>
        /// Use RadioButton for selection
        /// </summary>
        RadioButton,
    }
}
