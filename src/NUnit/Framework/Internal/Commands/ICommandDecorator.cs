namespace NUnit.Framework.Internal.Commands
{
    /// <summary>
    /// ICommandDecorator is implemented by objects that
    /// provide additional decoration on the command
    /// chain used to execute a test.
    /// </summary>
    public interface ICommandDecorator
    {
        /// <summary>
        /// Gets the stage in which the command should
        /// be decorated.
        /// </summary>
        CommandStage Stage { get; }

        /// <summary>
        /// Gets the priority in which the command should
        /// be decorated.
        /// </summary>
        /// <remarks>
        /// Priority is only used in choosing the order
        /// within a particular stage.
        /// </remarks>
        int Priority { get; }

        /// <summary>
        /// Decorates the command at the specified stage and priority.
        /// </summary>
        /// <param name="command">The command to decorate.</param>
        /// <returns>A new command, including the inner command
        /// and ultimately using the original command.</returns>
        TestCommand Decorate(TestCommand command);
    }
}
