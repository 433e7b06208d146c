namespace NUnit.Framework.Internal.Commands
{
    /// <summary>
    /// CommandStage enumerates the order in which custom
    /// decorators should be applied. The default command
    /// is placed first and each successive stage is applied
    /// in sequence based on the stage number.
    /// </summary>
    public enum CommandStage
    {
        /// <summary>
        /// Do not use - reserved for the final command to execute
        /// </summary>
        Default = 0,

        /// <summary>
        /// Used for custom decorators that execute after the
        /// standard PostSetUp and PreTearDown decorators.
        /// </summary>
        PostSetUpPreTearDown = 1,

        /// <summary>
        /// Used for custom decorators that execute just after
        /// the command to setup and fixture, but before those
        /// used for PostSetUpPreTearDown.
        /// </summary>
        SetUpTearDown = 2,

        /// <summary>
        /// Used for custom decorators that execute just before
        /// the command to teardown and fixture,
        /// </summary>
        PreSetUpPostTearDown = 3,

        /// <summary>
        /// Used for custom decorators that execute just before
        /// the command to create the test fixture object
        /// </summary>
        CreateThread = 4,

        /// <summary>
        /// Used for the decorator that handles RepeatAttribute
        /// </summary>
        Repeat = 5,

        /// <summary>
        /// Used for custom decorators that wrap the command
        /// to create the test fixture object
        /// </summary>
        CreateFixture = 6,

        /// <summary>
        /// Used for custom decorators that execute just before
        /// the test is run, but after the object to create the
        /// fixture has run.
        /// </summary>
        SetContext = 7
    }
}
