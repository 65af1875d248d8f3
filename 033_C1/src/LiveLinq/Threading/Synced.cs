using System;
using System.Windows.Threading;
using System.Threading;

namespace C1.LiveLinq.Threading
{
  [SmartAssembly.Attributes.DoNotPrune]
#if SILVERLIGHT
  [SmartAssembly.Attributes.DoNotObfuscate]
#endif
  internal class Synced
  {
#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
#endif
    internal IDisposable StartTimer(TimeSpan interval, Action action, bool once = false)
    {
      Action stop = null;
      Action origAction = action;
      bool stopped = false;
      action = () =>
      {
        if (stopped)
          return;
        if (once)
          stop();
        origAction();
      };

      if (_ctx is DispatcherSynchronizationContext)
      {
        var t = new DispatcherTimer();
        stop = t.Stop;
        t.Interval = interval;
        t.Tick += (s, e) => action();
        t.Start();
      }
      if (stop == null)
      {
        System.Threading.Timer timer = null;
        timer = new System.Threading.Timer(state =>
        {
          if (once)
            timer.Dispose();
          if (!stopped)
            Post(action);
        }, null, interval, interval);
        stop = timer.Dispose;
      }
      stop += () => stopped = true;
      return C1.LiveLinq.Utils.Disposable.Create(stop); 
    }

    public TimeSpan BackgroundTaskDelay = TimeSpan.FromMilliseconds(100);

    SynchronizationContext _ctx = SynchronizationContext.Current;
    Trampoline _trampoline = Trampoline.Current;

#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
#endif
    public void Post(Action action, bool backgroundTask = false)
    {
      action = _trampoline.MakePosted(action);

      if (_ctx == null)
      {
        action();
        return;
      }

      if (!backgroundTask)
      {
        _ctx.Post(_ => action(), null);
        return;
      }

      var delay = BackgroundTaskDelay;

      Action post = () => _ctx.Post(_ => action(), null);

      StartTimer(delay, post, once: true);
    }

#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotPrune]
    [SmartAssembly.Attributes.DoNotObfuscate]
#endif
    public IDisposable Post(Action action, TimeSpan dueTime)
    {
      return StartTimer(dueTime, action, once: true);
    }

#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
#endif
    public EventHandler MakeSynced(EventHandler handler)
    {
      return (s, e) => Post(() => handler(s, e));
    }
    
#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
#endif
    public Action MakeSynced(Action handler)
    {
      return () => Post(handler);
    }

#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotPrune]
    [SmartAssembly.Attributes.DoNotObfuscate]
#endif
    public static void PostToCurrent(Action action, bool backgroundTask = false)
    {
      new Synced().Post(action, backgroundTask);
    }

#if SILVERLIGHT
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotPrune]
#endif
    public static void PostToCurrentSyncContextIfAny(Action action)
    {
      var ctx = SynchronizationContext.Current;
      if (ctx == null)
      {
        action();
        return;
      }
      ctx.Post(_ => action(), null);
    }
  }
}
