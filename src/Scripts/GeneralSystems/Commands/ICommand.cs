/*
 * Defines the action pair held on CommandInvoker's undo stack: Execute applies a change and Undo
 * reverts it.
 */
namespace GeneralSystems.Commands
{
    public interface ICommand
    {
        void Execute();
        void Undo();
    }
}
