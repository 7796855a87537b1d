/*
 * Runs delegates after a delay measured in game time, either once (timeouts) or repeatedly
 * (intervals), from the XNA game loop. The static Set methods wrap each delegate in an
 * IntervalCall and store it in a shared static dictionary under a new id. They return that id so
 * callers can cancel the call with ClearInterval. Each frame, Update passes the elapsed time to
 * every stored call, and each call decides whether to fire and whether to remove itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Managers
{
  public class IntervalManager : GameComponent
  {
    public IntervalManager(Game game) : base(game)
    {
      // Ids are incremented before use, so the first id handed out is 1. IntervalCall treats id 0
      // as repeating and any positive id as one-shot.
      _intervalId = 0;
    }
    
    public static int IntervalID { get { return _intervalId; } }
    
    public static int SetTimeout(Action action, int interval)
    {
      return SetTimeout((Delegate)action, interval);
    }
    
    public static int SetTimeout(Delegate del, int interval)
    {
      return SetTimeout(del, interval, null);
    }
    
    public static int SetTimeout(Delegate del, int interval, object[] methodArgs)
    {      
     _intervalId++;
     // Passing the id makes this call one-shot: after its first firing it removes itself from
     // _intervals.
     IntervalCall call  = new IntervalCall(del, interval, methodArgs, _intervalId);
     _intervals.Add(_intervalId, call);
     
     return _intervalId;
    }
    
    public static int SetInterval(Action action, int interval)
    {
      return SetInterval((Delegate)action, interval);
    }
    
    public static int SetInterval(Delegate del, int interval)
    {      
      return SetInterval(del, interval, null);
    }
    
    public static int SetInterval(Delegate del, int interval, object[] methodArgs)
    {
      _intervalId++;
     // No id is passed, so the call keeps id 0 and fires each time its interval passes until
     // ClearInterval removes it.
     IntervalCall call  = new IntervalCall(del, interval, methodArgs);
     _intervals.Add(_intervalId, call);
     
      return _intervalId;
    }
    
    public static bool ClearInterval(int id)
    {
      return _intervals.Remove(id);
    }

    public override void Update(GameTime gameTime)
    {
      // The calls are copied out first because a delegate, or a timeout clearing itself, may
      // remove entries, and changing a Dictionary while enumerating it throws.
      List<IntervalCall> CallsToExecute = new List<IntervalCall>();
      
      //Probably best to not call delegates here due to the locking on the Dictionary.
      foreach (KeyValuePair<int, IntervalCall> pair in _intervals)
      {
        CallsToExecute.Add(pair.Value);
      }    
      
      foreach (IntervalCall call in CallsToExecute)
      {
        //Call the delegate here!
        call.Update(gameTime);
      }
      base.Update(gameTime);
    }
    
    public delegate void IntervalManagerDelegate();
    private static readonly Dictionary<int, IntervalCall> _intervals = new Dictionary<int, IntervalCall>();
    private static int _intervalId;
  }
    
  class IntervalCall
  {
    private readonly Delegate _del;
    private readonly object[] _methodArgs;
    private readonly int _interval;
    private readonly int _timeoutID;
    
    private int _timesExecuted;
    private int _timeElapsed;
    
    public IntervalCall(Delegate del, int interval, object[] methodArgs)
    {
      _del = del;
      _interval = interval;
      _methodArgs = methodArgs;
      _timesExecuted = 0;
      _timeElapsed = 0;
    }
    
    public IntervalCall(Delegate del, int interval, object[] methodArgs, int timeoutID)
      : this(del, interval, methodArgs)
    {
      _timeoutID = timeoutID;
    }
    
    public void Update(GameTime time)
    {
      // Adds this frame's elapsed game time in whole milliseconds.
      _timeElapsed += (int)time.ElapsedGameTime.TotalMilliseconds;   
      // Fires only once the total strictly exceeds the interval; with interval 100 and 16 ms
      // frames it fires on the seventh frame, at 112 ms.
      if (_timeElapsed > _interval)
      {
        _timesExecuted++;
        // Invokes the method through reflection on the delegate's target with the stored
        // arguments; a null argument array suits a parameterless method.
        _del.Method.Invoke(_del.Target, _methodArgs);
        if (_timeoutID > 0)
        {
          IntervalManager.ClearInterval(_timeoutID);
          return;
        }
        // Keeps the overshoot so timing does not drift: 112 % 100 leaves 12 ms toward the next
        // firing. Even after a long frame, at most one firing happens per Update. An interval of 0
        // fires every frame.
        _timeElapsed = _interval > 0 ? _timeElapsed % _interval : 0;
      }
    }
  }
}
