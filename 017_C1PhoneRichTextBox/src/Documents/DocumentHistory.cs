using System;
using System.Collections.Generic;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
  /// <summary>
  /// Undo history of document edits, kept as groups of actions on two stacks. Each group also
  /// stores the selection as character offsets from ContentStart, so it can be restored after the
  /// document changes.
  /// </summary>
  public class DocumentHistory
  {
    private class Action
    {
      public int Position;
      public Action<C1TextPointer> Undo;
      public Action<C1TextPointer> Redo;
    }

    private class ActionGroup
    {
      public int[] SelectionBefore;
      public int[] SelectionAfter;
      public Stack<Action> Actions;
    }

    private Stack<ActionGroup> _undos = new Stack<ActionGroup>();
    private Stack<ActionGroup> _redos = new Stack<ActionGroup>();
    private C1Document _document;
    private bool _ignoreChanges;
    private int _grouping;
    private bool _groupCreated;
    private Func<C1TextRange> _getSelection;
    private Action<C1TextRange> _setSelection;

    /// <summary>
    /// Listens to TextChanging, so every edit made after construction is recorded unless
    /// _ignoreChanges is set. Dispose must be called to unhook the handler.
    /// </summary>
    internal DocumentHistory(C1Document document, Func<C1TextRange> getSelection, Action<C1TextRange> setSelection)
    {
      _document = document;
      _document.TextChanging += TextChanging;

      _getSelection = getSelection;
      _setSelection = setSelection;
    }

    internal void Dispose()
    {
      _document.TextChanging -= TextChanging;
    }

    public void Undo()
    {
      _document.RichTextBox.BeginTextChanged();
      Do(
        _undos, _redos,
        (a, p) => a.Undo(p),
        g => g.SelectionBefore);
      _document.RichTextBox.EndTextChanged();
    }

    public void Redo()
    {
      _document.RichTextBox.BeginTextChanged();
      Do(_redos, _undos,
        (a, p) => a.Redo(p),
        g => g.SelectionAfter);
      _document.RichTextBox.EndTextChanged();
    }

    public void BeginGroup()
    {
      _grouping++;

      // Only the outermost BeginGroup resets the flag, so nested groups merge into one undo step.
      if (_grouping == 1)
        _groupCreated = false;
    }

    public void EndGroup()
    {
      _grouping--;

      // Only the outermost EndGroup closes the group. A group with no actions is dropped, so it
      // never shows up as an undo step.
      if (_grouping == 0 && _undos.Count > 0)
      {
        if (_undos.Peek().Actions.Count == 0)
        {
          _undos.Pop();
        }
        else
        {
          var s = _getSelection();
          _undos.Peek().SelectionAfter = new int[2] { _document.ContentStart.GetOffsetToPosition(s.Start), _document.ContentStart.GetOffsetToPosition(s.End) };
        }
      }

      OnHistoryChanged();
    }

    public void Clear()
    {
      _undos.Clear();
      _redos.Clear();
      OnHistoryChanged();
    }

    public bool CanUndo { get { return _undos.Count > 0; } }

    public bool CanRedo { get { return _redos.Count > 0; } }

    public event EventHandler HistoryChanged;

    private void OnHistoryChanged()
    {
      if (HistoryChanged != null)
        HistoryChanged(this, EventArgs.Empty);
    }

    private void TextChanging(object sender, C1TextChangedEventArgs e)
    {
      if (_ignoreChanges)
        return;

      // Position is stored as an offset rather than a pointer because pointers do not survive the
      // edits made by later undo and redo calls.
      var a = new Action()
      {
        Position = _document.ContentStart.GetOffsetToPosition(e.Range.Start),
        Redo = e.Redo,
        Undo = e.Undo
      };

      // Outside a group, every change gets its own group. Inside a group, only the first change
      // creates one.
      if (_grouping == 0 || !_groupCreated)
      {
        _groupCreated = true;
        var s = _getSelection();
        _undos.Push(
        new ActionGroup()
        {
          Actions = new Stack<Action>(),
          SelectionBefore = new int[2] { _document.ContentStart.GetOffsetToPosition(s.Start), _document.ContentStart.GetOffsetToPosition(s.End) }
        });
      }

      _undos.Peek().Actions.Push(a);
      // A new edit makes the redo history invalid.
      _redos.Clear();

      e.OnChanged(() =>
      {
        var s = _getSelection();
        _undos.Peek().SelectionAfter = new int[2] { _document.ContentStart.GetOffsetToPosition(s.Start), _document.ContentStart.GetOffsetToPosition(s.End) };
        // Inside a group, the HistoryChanged event is raised once by EndGroup instead of once per
        // change.
        if (_grouping == 0)
          OnHistoryChanged();
      });
    }

    private void Do(Stack<ActionGroup> from, Stack<ActionGroup> to, Action<Action, C1TextPointer> act, Func<ActionGroup, int[]> getSelection)
    {
      if (from.Count == 0)
        return;

      // Stops TextChanging from recording the edits that undo or redo make themselves.
      _ignoreChanges = true;

      var group = from.Pop();
      var inverted = new Stack<Action>();

      // Popping from the stack runs the actions in reverse order. Pushing them onto the new stack
      // reverses them again, so the opposite operation later replays them in the right order.
      while (group.Actions.Count > 0)
      {
        var action = group.Actions.Pop();
        act(action, _document.ContentStart.GetPositionAtOffset(action.Position));
        inverted.Push(action);
      }

      _setSelection(new C1TextRange(
        _document.ContentStart.GetPositionAtOffset(getSelection(group)[0]),
        _document.ContentStart.GetPositionAtOffset(getSelection(group)[1])));

      group.Actions = inverted;
      to.Push(group);

      _ignoreChanges = false;
      OnHistoryChanged();
    }
  }

  public sealed class DocumentHistoryGroup : IDisposable
  {
    private DocumentHistory _history;

    public DocumentHistoryGroup(DocumentHistory history)
    {
      _history = history;
      _history.BeginGroup();
    }

    public void Dispose()
    {
      _history.EndGroup();
    }
  }
}
