/*
 * Keeps bounded undo and redo stacks of reversible commands for a board page. A new command is
 * pushed onto the undo stack, the redo stack is cleared, and the command is executed. Undo pops a
 * command, reverses it and pushes it onto redo; Redo pops from redo, executes the command and
 * pushes it back onto undo. A push drops the oldest entry once a stack is over its cap, which is
 * 15 by default and is lifted by -1. Cancelling the last word search discards undo entries above
 * the newest FindAndChooseWordCommand.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.undoredo
{
    public sealed class UndoRedoManager
    {
        private readonly List<ReversibleCommand> redoStack = new List<ReversibleCommand>();
        private readonly List<ReversibleCommand> undoStack = new List<ReversibleCommand>();
        /// <summary>
        /// A value of -1 means no limit, and any other value caps each stack separately.
        /// </summary>
        private readonly int maxStackSize;

        public UndoRedoManager() : this(15)
        {
        }

        public UndoRedoManager(int maxStackSize)
        {
            this.maxStackSize = maxStackSize;
        }

        private enum UndoRedo : int
        {
            UNDO,
            REDO
        }

        public ReversibleCommand TopUndoCommand
        {
            get
            {
                if (!HasUndos())
                {
                    return null;
                }

                return undoStack.Last();
            }
        }

        /// <summary>
        /// Reading this property changes the undo stack: every command above the newest
        /// FindAndChooseWordCommand is popped. For example, undo [A, F, B, C] returns F and leaves
        /// [A, F]; with no such command, the stack ends up empty and the property returns null.
        /// </summary>
        private FindAndChooseWordCommand LastFindAndChooseCommand
        {
            get
            {
                do
                {
                    ReversibleCommand reversibleCommand = TopUndoCommand;
                    if (reversibleCommand == null)
                    {
                        return null;
                    }

                    if (reversibleCommand is FindAndChooseWordCommand foundAndChosenWordCommand)
                    {
                        return foundAndChosenWordCommand;
                    }

                    Pop(undoStack);
                }
                while (HasUndos());

                return null;
            }
        }

        public void AddAndExecuteCommand(BoardPage boardPage, ReversibleCommand command)
        {
            // The command is pushed before it runs, so it is on the stack even while Execute is
            // still in progress.
            PushCommand(command, undoStack);
            redoStack.Clear();
            command.Execute(boardPage);
        }

        public void Undo(BoardPage boardPage)
        {
            MakeDo(boardPage, UndoRedo.UNDO);
        }

        public void Redo(BoardPage boardPage)
        {
            MakeDo(boardPage, UndoRedo.REDO);
        }

        private void MakeDo(BoardPage boardPage, UndoRedo whichAction)
        {
            List<ReversibleCommand> fromStack, toStack;
            if (whichAction == UndoRedo.UNDO)
            {
                fromStack = undoStack;
                toStack = redoStack;
            }
            else
            {
                fromStack = redoStack;
                toStack = undoStack;
            }

            // Undo or Redo on an empty stack fails this assertion; if the assertion returns, Pop's
            // Last() throws on the empty list.
            AssertTool.AssertNotEmpty(fromStack);
            MakeDo(boardPage, whichAction, fromStack, toStack);
        }

        private void MakeDo(BoardPage boardPage, UndoRedo whichAction, List<ReversibleCommand> fromStack, List<ReversibleCommand> toStack)
        {
            ReversibleCommand command = Pop(fromStack);
            if (whichAction == UndoRedo.UNDO)
            {
                command.Reverse(boardPage);
            }
            else
            {
                command.Execute(boardPage);
            }

            PushCommand(command, toStack);
        }

        private static ReversibleCommand Pop(List<ReversibleCommand> fromStack)
        {
            ReversibleCommand lastCommand = fromStack.Last();
            var removalIndex = fromStack.Count - 1;
            fromStack.RemoveAt(removalIndex);
            return lastCommand;
        }

        private void PushCommand(ReversibleCommand inCommand, List<ReversibleCommand> stack)
        {
            stack.Add(inCommand);

            // With a cap of 15, the sixteenth push removes index 0, which is the oldest command,
            // and the count returns to 15.
            if (maxStackSize != -1 && stack.Count > maxStackSize)
            {
                stack.RemoveAt(0);
            }
        }

        private bool HasUndos()
        {
            return undoStack.Count > 0;
        }

        public bool HasRedos()
        {
            return redoStack.Count > 0;
        }

        public void Reset()
        {
            // This must run before the undo stack is cleared, because it reads that stack to find
            // the search to cancel.
            TryCancelLastFindWordsTask();
            undoStack.Clear();
            redoStack.Clear();
        }

        public void TryCancelLastFindWordsTask()
        {
            LastFindAndChooseCommand?.TryCancelFindWordsTask();
        }

        /// <summary>
        /// Removes the newest undo entry without calling Reverse, so the page keeps that command's
        /// effect.
        /// </summary>
        public void PopLastUndoCommand()
        {
            AssertTool.AssertIsTrue(HasUndos());
            Pop(undoStack);
        }
    }
}
