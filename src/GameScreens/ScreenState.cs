namespace GlasshouseEngine.GameScreens
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// TransitionOn: Transition from hidden to visible.
        /// </summary> 
        TransitionOn,

        /// <summary>
        /// Active: Screen is visible and is receiving input.
        /// </summary>
        Active,

        /// <summary>
        /// TransitionOff: Transition from visible to hidden.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// Hidden: Screen is not visible and is not receiving input.
        /// </summary>
        Hidden,

        /// <summary>
        /// Covered: This is a state that modifies the behavior of other existing states.
        /// A screen gets the Covered flag when a higher priority screen
        /// is run on top of it. Its exact behavior depends on the screen
        /// but conceptually it is halted, doesn't process or receive input,
        /// etc. and still runs the transition on and off states.
        /// </summary>
        Covered
    }
}
