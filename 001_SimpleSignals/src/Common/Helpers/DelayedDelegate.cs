/*
 * Queues a delegate call with its arguments and runs it either at a stored time or once a
 * condition delegate returns true, and it can write itself out and rebuild itself when a
 * simulation is saved and loaded. The Time constructors set callTime, and the condition
 * constructor sets a condition with a maximal callTime. Call invokes the delegate once, guarded by
 * the completed flag. When the stored object is a Switch with a CoupledWith partner, the
 * four-argument constructor moves both queued entries to the later of their two times, and Call
 * then also runs the partner's entry from Switch.simulation.delayedDelegates. Saving keeps
 * delegates only by method name and keeps arguments as typed metadata, and loading resolves both
 * back through the simulation and a fixed table of methods.
 */
namespace Common.Helpers
{
    using System;

    /// <summary>
    /// Holds a call on a delegate together with its arguments, to be executed either
    /// once a given time is reached or once a condition is met.
    /// </summary>
    public class DelayedDelegate
    {
        /// <summary>
        /// Tells whether the entry waits for CallTime or for ConditionsMet; the Time constructors
        /// and a load without a condition give Time, the condition constructor and a load with one
        /// give Condition.
        /// </summary>
        public enum DelayedDelegateType
        {
            Time,
            Condition
        }

        /// <summary>
        /// is this done yet?
        /// </summary>
        private bool completed = false;

        /// <summary>
        /// save the delegate we're trying to setup on the delay
        /// </summary>
        private Delegate callSite;
        /// <summary>
        /// Predicate read by ConditionsMet; it stays null for time-based entries, which makes
        /// ConditionsMet return false.
        /// </summary>
        private Delegate condition;
        /// <summary>
        /// Moment the call is due; the condition constructor sets it to DateTime.MaxValue, and the
        /// coupled-switch constructor may move it later to match the partner's entry.
        /// </summary>
        private DateTime callTime;

        /// <summary>
        /// save the arguments the delegate should take
        /// </summary>
        private object[] args;
        /// <summary>
        /// Arguments passed to condition on every ConditionsMet read.
        /// </summary>
        private object[] conditionArgs;

        /// <summary>
        /// Exposed through DelayType; Load recomputes it from whether a condition was rebound.
        /// </summary>
        private DelayedDelegateType delayType;

        /// <summary>
        /// Switch this entry belongs to, if any; other entries find their coupled partner by
        /// comparing this field, cast to Switch, with the partner reference, and Save records it by
        /// Description.
        /// </summary>
        public object obj;

        /// <summary>
        /// Creates an empty DelayedDelegate.
        /// </summary>
        public DelayedDelegate()
        {
        
        }

        /// <summary>
        /// Creates a DelayedDelegate with a given time until executed.
        /// </summary>
        /// <param name="callSite">A delegate to the function to be called when the delay expires.</param>
        /// <param name="args">An array of arguments to pass to callsite.</param>
        /// <param name="callTime">The delay before callsite is executed.</param>
        public DelayedDelegate(Delegate callSite, object[] args, DateTime callTime)
        {
            this.callTime = callTime;
            this.callSite = callSite;
            this.args = args;
            this.delayType = DelayedDelegateType.Time;
        }

        /// <summary>
        /// Creates a DelayedDelegate with a given time until executed, and store the object that need to be "CoupledWith" Changes
        /// </summary>
        /// <param name="callSite">A delegate to the function to be called when the delay expires.</param>
        /// <param name="args">An array of arguments to pass to callsite.</param>
        /// <param name="callTime">The delay before callsite is executed.</param>
        /// <param name="obj">Object to execute the function, the switch whose "CoupledWith" partner is kept in step.</param>
        public DelayedDelegate(Delegate callSite, object[] args, DateTime callTime, Object obj)
        {
            this.callSite = callSite;
            this.args = args;
            this.obj = obj;
            SimpleSignals.Switch sw;
            // obj must be a Switch: as returns null otherwise, and reading CoupledWith below then
            // throws NullReferenceException.
            sw = obj as SimpleSignals.Switch;
            bool found = false;

            //Dertermine the Time DelayedDelegate for the CoupledWith object.
            if (sw.CoupledWith != null)
            {
                // Searches the shared queue on the static Switch.simulation for the first entry
                // whose obj is the coupled partner; because of the break, only that first match is
                // adjusted.
                for (int i = 0; i < SimpleSignals.Switch.simulation.delayedDelegates.Count; i++)
                {
                    DelayedDelegate ddelegate = SimpleSignals.Switch.simulation.delayedDelegates[i];
                    if (ddelegate.obj != null)
                    {
                        SimpleSignals.Switch sw2 = ddelegate.obj as SimpleSignals.Switch;
                        if (sw2 == sw.CoupledWith)
                        {
                            // Both entries take the later of the two due times, so neither switch
                            // acts before the other; a request due at tick 500 against a partner
                            // queued at 800 makes both due at 800, while a request at 900 moves
                            // the partner from 800 to 900.
                            this.callTime = new DateTime(Math.Max(callTime.Ticks, ddelegate.callTime.Ticks));
                            ddelegate.callTime = this.callTime;
                            found = true;
                            break;
                        }
                    }
                }

                // With no queued entry for the partner, the requested time is kept unchanged.
                if (!found)
                    this.callTime = callTime;
            }
            else
                this.callTime = callTime;

            this.delayType = DelayedDelegateType.Time;
        }

        /// <summary>
        /// Creates a DelayedDelegate which executes when a condition is met.
        /// </summary>
        /// <param name="callSite">A delegate to the function to be called when the condition is met.</param>
        /// <param name="args">An array of arguments to pass to callsite.</param>
        /// <param name="condition">A delegate to a function which returns true when the condition is met.</param>
        /// <param name="conditionArgs">An array of arguments to pass to condition.</param>
        public DelayedDelegate(
            Delegate callSite,
            object[] args,
            Delegate condition,
            object[] conditionArgs)
        {
            this.callSite = callSite;
            this.condition = condition;
            this.args = args;
            this.conditionArgs = conditionArgs;
            // DateTime.MaxValue is the latest representable time, so this entry has no real due
            // time and is driven by its condition.
            this.callTime = DateTime.MaxValue;
            this.delayType = DelayedDelegateType.Condition;
        }

        public void Call()
        {
            // The completed flag limits the delegate to one run; later calls do nothing, including
            // the one a coupled partner makes back to this entry.
            if (this.completed == false)
            {
                try
                {
                    // DynamicInvoke matches args against the delegate's signature at run time, so
                    // a wrong count or type of argument shows up as an exception here.
                    this.callSite.DynamicInvoke(this.args);
                }
                catch (Exception xcp)
                {
                    // The entry is marked finished even when the call fails, so it is not retried.
                    // The failure is rethrown, wrapped with the method name, unless callSite is
                    // null; in that case the exception is dropped and Call carries on.
                    this.completed = true;

                    if (this.callSite != null)
                    {
                        throw new Exception("DelayedDelegate error caused by function '"
                                 + this.callSite.Method.Name + "'.", xcp);
                    }
                }
                // This is set before the partner runs. If the partner's CoupledWith points back at
                // this switch and its search finds this entry, the completed check stops the calls
                // from bouncing between the two.
                this.completed = true;

                //Call the object who is CoupledWith to run in the same time
                if (obj != null && obj is SimpleSignals.Switch)
                {
                    SimpleSignals.Switch sw;
                    sw = obj as SimpleSignals.Switch;

                    if (sw.CoupledWith != null)
                    {
                        // Runs the first queued entry for the coupled partner at once, whatever
                        // its own due time; a partner entry that has already completed does
                        // nothing.
                        for (int i = 0; i < SimpleSignals.Switch.simulation.delayedDelegates.Count; i++)
                        {
                            DelayedDelegate ddelegate = SimpleSignals.Switch.simulation.delayedDelegates[i];
                            if (ddelegate.obj != null)
                            {
                                SimpleSignals.Switch sw2 = ddelegate.obj as SimpleSignals.Switch;
                                if (sw2 == sw.CoupledWith)
                                {
                                    ddelegate.Call();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        public DelayedDelegateType DelayType
        {
            get { return this.delayType; }
        }

        public DateTime CallTime
        {
            get { return this.callTime; }
            set { this.callTime = value; }
        }

        /// <summary>
        /// Returns false when no condition is set. Otherwise the condition is invoked with
        /// conditionArgs on every read and its result is cast to bool, so it must return a bool.
        /// </summary>
        public bool ConditionsMet
        {
            get
            {
                if (condition == null)
                    return false;
                return (bool)condition.DynamicInvoke(conditionArgs);
            }
        }

        #region Save Load Members
        /// <summary>
        /// Writes this entry into saveObj.delegateObjs as a DelegateObj: the owning switch by
        /// Description, the completed flag and due time, both delegates by method name only (an
        /// empty string when null), and both argument arrays through the static Save below.
        /// </summary>
        internal void Save(
            SimpleSignals.Serialization.SimLoadSave saveObj,
            SimpleSignals.Simulation.Sim simulation)
        {
            SimpleSignals.Serialization.SimLoadSave.DelegateObj delegateObj;
            delegateObj = new SimpleSignals.Serialization.SimLoadSave.DelegateObj();

            //CoupleWith?
            if (this.obj != null && this.obj is SimpleSignals.Switch)
            {
                delegateObj.obj = new SimpleSignals.Serialization.SimLoadSave.ObjMetaData();
                delegateObj.obj.obj =
                    (this.obj as SimpleSignals.Switch).Description;
                delegateObj.obj.objType = "Switch";
            }

            delegateObj.completed = this.completed;
            delegateObj.callTime = this.callTime;
            // Only the method name is stored, not the delegate's target, so Load can rebuild only
            // the names it knows.
            delegateObj.callSite =
                this.callSite != null ? this.callSite.Method.Name : "";
            delegateObj.conditionSite =
                this.condition != null ? this.condition.Method.Name : "";

            DelayedDelegate.Save(
                ref delegateObj.callingArgs,
                this.args,
                simulation);
            DelayedDelegate.Save(
                ref delegateObj.conditionArgs,
                this.conditionArgs,
                simulation);

            saveObj.delegateObjs.Add(delegateObj);
        }

        /// <summary>
        /// Builds one ObjMetaData per argument, tagged by objType. Switches are kept by
        /// Description, routes and flanks by hash and consists by Guid; bools, movement orders and
        /// Switch.State are kept as values, and the simulation by its tag alone. Arguments of any
        /// other type keep the element's default, and a null array leaves parameters as it was.
        /// </summary>
        private static void Save(
            ref SimpleSignals.Serialization.SimLoadSave.ObjMetaData[] parameters,
            object[] toSave,
            SimpleSignals.Simulation.Sim simulation)
        {
            if (toSave != null)
            {
                parameters = new SimpleSignals.Serialization.SimLoadSave.ObjMetaData[toSave.Length];
                for (int i = 0; i < toSave.Length; i++)
                {
                    if (toSave[i] is SimpleSignals.Switch)
                    {
                        parameters[i].obj = (toSave[i] as SimpleSignals.Switch).Description;
                        parameters[i].objType = "Switch";
                    }
                    if (toSave[i] is bool)
                    {
                        parameters[i].value = (toSave[i] as bool?).Value;
                        parameters[i].objType = "bool";
                    }
                    if (toSave[i] is SimpleSignals.Interlocking.Route)
                    {
                        parameters[i].obj = (toSave[i] as SimpleSignals.Interlocking.Route).hash;
                        parameters[i].objType = "Route";
                    }
                    if (toSave[i] is SimpleSignals.Interlocking.Flank)
                    {
                        parameters[i].obj = (toSave[i] as SimpleSignals.Interlocking.Flank).Hash;
                        parameters[i].objType = "Flank";
                    }
                    if (toSave[i] is SimpleSignals.Simulation.Sim)
                    {
                        parameters[i].objType = "Sim";
                    }
                    if (toSave[i] is SimpleSignals.Vehicles.Consist)
                    {
                        parameters[i].obj = (toSave[i] as SimpleSignals.Vehicles.Consist).Guid;
                        parameters[i].objType = "Consist";
                    }
                    if (toSave[i] is SimpleSignals.MovementOrders.MovementOrder)
                    {
                        parameters[i].value = toSave[i] as SimpleSignals.MovementOrders.MovementOrder;
                        parameters[i].objType = "MovementOrder";
                    }
                    if (toSave[i] is SimpleSignals.Switch.State)
                    {
                        // The state is stored as its int value; Load casts it back to
                        // Switch.State.
                        parameters[i].value = (int)((SimpleSignals.Switch.State)toSave[i]);
                        parameters[i].objType = "Switch.State";
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of the static Save: reads each objType and resolves references through the
        /// simulation (SwitchByName, routeList.WithHash, flankList.WithHash) or unboxes stored
        /// values. Elements whose objType matches no branch stay null, and a null toLoad leaves
        /// parameters unchanged.
        /// </summary>
        private static void Load(
            ref SimpleSignals.Serialization.SimLoadSave.ObjMetaData[] toLoad,
            ref object[] parameters,
            SimpleSignals.Simulation.Sim simulation)
        {
            if (toLoad != null)
            {
                parameters = new object[toLoad.Length];
                for (int i = 0; i < toLoad.Length; i++)
                {
                    if (toLoad[i].objType == "Switch")
                    {
                        parameters[i] = simulation.SwitchByName(toLoad[i].obj);
                    }
                    else if (toLoad[i].objType == "bool")
                    {
                        parameters[i] = (bool)toLoad[i].value;
                    }
                    else if (toLoad[i].objType == "Route")
                    {
                        parameters[i] = simulation.routeList.WithHash(toLoad[i].obj);
                    }
                    else if (toLoad[i].objType == "Flank")
                    {
                        parameters[i] = simulation.flankList.WithHash(toLoad[i].obj);
                    }
                    else if (toLoad[i].objType == "Sim")
                    {
                        // Only a tag was stored for the simulation, so the one passed in takes its
                        // place.
                        parameters[i] = simulation;
                    }
                    else if (toLoad[i].objType == "Switch.State")
                    {
                        parameters[i] = (SimpleSignals.Switch.State)toLoad[i].value;
                    }
                }
            }
        }

        /// <summary>
        /// Restores an entry written by Save in this order: arguments, then the completed flag and
        /// due time, then the delegates. The owning switch is looked up before binding because a
        /// DelayState delegate needs that instance as its target.
        /// </summary>
        internal void Load(
            SimpleSignals.Serialization.SimLoadSave.DelegateObj data,
            SimpleSignals.Simulation.Sim sim)
        {
            DelayedDelegate.Load(
                ref data.callingArgs,
                ref this.args,
                sim);
            DelayedDelegate.Load(
                ref data.conditionArgs,
                ref this.conditionArgs,
                sim);
            // A restored completed flag keeps an entry that already ran from running again.
            this.completed = data.completed;
            this.callTime = data.callTime;

            object objData = null;
            if (data.obj.objType == "Switch")
            {
                objData = sim.SwitchByName(data.obj.obj);
            }

            this.Load(data.callSite, ref this.callSite, objData);
            this.Load(data.conditionSite, ref this.condition, objData);
            // The type is not stored; it follows from whether a condition name was rebound.
            if (this.condition == null)
                this.delayType = DelayedDelegateType.Time;
            else
                this.delayType = DelayedDelegateType.Condition;
        }

        /// <summary>
        /// Maps a saved method name back to a delegate from a fixed set of static Interlocking
        /// methods; DelayState is bound to the given switch and needs obj to be a Switch. An empty
        /// name leaves callSite untouched, and any other unknown name throws.
        /// </summary>
        internal void Load(
            string dataCallSite,
            ref Delegate callSite,
            object obj)
        {
            if (!string.IsNullOrEmpty(dataCallSite))
            {
                if (dataCallSite == "ActivateFlank")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.ActivateFl
                        (SimpleSignals.Interlocking.Interlocking.ActivateFlank);
                }
                else if (dataCallSite == "IncrRouteSwitch")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.IncrRouteSw
                        (SimpleSignals.Interlocking.Interlocking.IncrRouteSwitch);
                }
                else if (dataCallSite == "FinalRouteCheckSet")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.FinalRouteChkSt
                        (SimpleSignals.Interlocking.Interlocking.FinalRouteCheckSet);
                }
                else if (dataCallSite == "LockOppositeMovement")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.LockOppMovement
                        (SimpleSignals.Interlocking.Interlocking.LockOppositeMovement);
                }
                else if (dataCallSite == "FinalLinkedSwitchesLocking")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.FinalLinkedSwitches
                        (SimpleSignals.Interlocking.Interlocking.FinalLinkedSwitchesLocking);
                }
                else if (dataCallSite == "RevokeDelay")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.RevokeWithDelay
                        (SimpleSignals.Interlocking.Interlocking.RevokeDelay);
                }
                else if (dataCallSite == "ThrowRouteSwitch")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.ThrowSw
                        (SimpleSignals.Interlocking.Interlocking.ThrowRouteSwitch);
                }
                else if (dataCallSite == "RouteRevokeTimeUp")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.RouteTimeUp
                        (SimpleSignals.Interlocking.Interlocking.RouteRevokeTimeUp);
                }
                else if (dataCallSite == "FinalSet")
                {
                    callSite =
                        new SimpleSignals.Interlocking.Interlocking.FinalSt
                        (SimpleSignals.Interlocking.Interlocking.FinalSet);
                }
                else if (dataCallSite == "DelayState" && obj is SimpleSignals.Switch)
                {
                    SimpleSignals.Switch sw = (obj as SimpleSignals.Switch);
                    callSite = new SimpleSignals.SwitchDelay(sw.DelayState);
                }
                else
                {
                    throw new Exception("Unable to connect to function " + dataCallSite + ".");
                }
            }
        }
        #endregion
    }//DelayedDelegate
}
