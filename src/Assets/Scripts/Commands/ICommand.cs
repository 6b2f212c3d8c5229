using System;
using Promises;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// One step shown, asked or sent by the message manager; its promise settles when the step is
    /// done, and the next command of its queue starts then.
    /// </summary>
    public interface ICommand
    {
        Promise<Exception> Execute();

        string MessageAsString();
    }
}
