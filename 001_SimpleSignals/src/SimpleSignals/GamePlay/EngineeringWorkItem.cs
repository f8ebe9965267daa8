/*
 * Models one scheduled engineering job on a track: either a track possession or a catenary
 * earthing. A job starts with InitiateCall, which opens a radio conversation from the track phone
 * to the dispatcher; c_OnResult then starts the job, delays it or asks again. For earthing, an
 * accepted request subscribes to the simulation timer, and timer_onTimeChange earths the catenary
 * group and may later trigger a complaint call. EndCall closes the job and c_OnResultSenderTag
 * raises completed. Every instance reads the static simulation, so it must be assigned before any
 * item is used.
 */
using System;
using Common.Helpers;
using System.Collections.Generic;
using SimpleSignals.Comm;
using System.Windows.Forms;
using SimpleSignals.Simulation;
using SimpleSignals.Serialization;
namespace SimpleSignals.GamePlay
{
    public class EngineeringWorkItem
    {
      private bool stale = false;
      public bool Stale { get { return stale; } set { stale = value; } }
      /// <summary>
      /// Shared by every instance; Loc, WorkerName, the calls and the timer handlers all read it.
      /// </summary>
      public static Sim simulation;
      public LocalizationAgent Loc { get { return simulation.Loc; } }
      public event EngineeringStarted started;
      public event EngineeringCompleted completed;

      private DateTime startTime;
      public DateTime StartTime { get { return startTime; } set { startTime = value; } }

      /// <summary>
      /// DateTime.MaxValue means "not scheduled": the timer handler's Now &gt; deadline test can
      /// never pass for it.
      /// </summary>
      DateTime timeToEarth = DateTime.MaxValue;
      DateTime timeToComplainAboutElectrocution = DateTime.MaxValue;

      private DateTime endTime;
      public DateTime EndTime { get { return endTime; } set { endTime = value; } }

	
	private Track site;
	public Track Site 
	{ 
	  get { return site; } 
	  set { site = value; }   
	}

	private bool active = false;
	public bool Active { get { return active; } set { active = value; } }
	
	private EngineeringWorkType type;
    public EngineeringWorkType Type { get { return type; } set { type = value; } }
        /// <summary>
        /// Draws a random name on first read and caches it, so every conversation for this item
        /// uses the same worker name. Load does not set workerName, so a loaded item draws a fresh
        /// name.
        /// </summary>
        private string WorkerName
    {
      get
      {
        if (string.IsNullOrEmpty(workerName))
        {
          workerName = simulation.RandomName.ToString();
        }
        return workerName;
      }
    }

	private bool calling;
	public bool Calling { get { return calling; } set { calling = value; } }
	
	private bool complete = false;
	public bool Complete { get { return complete; } set { complete = value; } }

	private Guid id;
	public Guid ID { get { return id; } set { id = value; } }


      /// <summary>
      /// Sets the item inactive and incomplete and gives it a new Guid. The parameterless
      /// constructor below sets none of these.
      /// </summary>
      public EngineeringWorkItem(DateTime StartTime,DateTime EndTime,Track Site, EngineeringWorkType type)
	{
		this.Site = Site;
		this.StartTime = StartTime;
		this.EndTime = EndTime;
		this.Type = type;
		Active = false;
		Complete = false;
		ID = Guid.NewGuid();

	}

      public EngineeringWorkItem()
      {}

		~EngineeringWorkItem()
		{
			site = null;
		}
        /// <summary>
        /// True only when both neighbouring sections are free (a null neighbour is skipped), the
        /// item is neither active nor complete, and the site has no routes set and is not occupied.
        /// Site itself must be non-null.
        /// </summary>
        public bool ConditionsMet
	{
		get
		{


                        bool ret = true;
                        if (Site.sectionLeft!=null && site.sectionLeft.IsSectionOccupied)
                        {
                            ret = false;
                        }
                        if (Site.sectionRight != null && site.sectionRight.IsSectionOccupied)
                        {
                            ret = false;
                        }
                        if (Active || Complete) ret = false;
                        if (Site.RouteCount > 0 ||
                            Site.Occupied) ret = false;
                        return ret;
		}
	}
	
	/// <summary>
	/// Fields are tab-separated, and a marker is appended only for catenary earthing.
	/// </summary>
	public override string ToString()
	{
		return "Start: " + DateHelper.Format(StartTime) + "\tEnd: " + DateHelper.Format(EndTime) + "\tSite: " + Site.FriendlyName + (type==EngineeringWorkType.CatenaryEarthing?"   *** Catenary Earthing ***":"");
	}

        /// <summary>
        /// Both branches send the THISBOX, NAME and TRACK macros; the earthing request also sends
        /// GROUP, the catenary group's name. Either result goes to c_OnResult.
        /// </summary>
        internal void InitiateCall()
        {
          if (this.Type == EngineeringWorkType.CatenaryEarthing)
          {
            CommConversation cm = new CommConversation(this,CommConversation.ConversationType.EngineeringManagerRequestsCatenaryEarthing,Loc.Get(42,"worker"), Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            cm.macros = new Dictionary<string, string>();
            cm.macros.Add("THISBOX", simulation.ThisBox);
            cm.macros.Add("NAME", WorkerName);
            cm.macros.Add("TRACK", site.FriendlyName);
            cm.macros.Add("GROUP", Site.CatenaryGroup.Name);
            cm.OnResult += new CommConversation.CommConversationResult(c_OnResult);
            cm.Call(simulation.TranslateTrackToPhone(Site), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
          }
          else
          {

            CommConversation cm = new CommConversation(this, CommConversation.ConversationType.EngineeringManagerRequestsTrackPossession, Loc.Get(42,"worker"), Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            cm.macros = new Dictionary<string, string>();
            cm.macros.Add("THISBOX", simulation.ThisBox);
            cm.macros.Add("NAME", WorkerName);
            cm.macros.Add("TRACK", Site.FriendlyName);
            cm.OnResult += new CommConversation.CommConversationResult(c_OnResult);
            cm.Call(simulation.TranslateTrackToPhone(Site), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
          }
        }
        /// <summary>
        /// Reports the consequence of earthing; its answer is scored in complainResult.
        /// </summary>
        internal void ComplainCall()
        {
          CommConversation cm = new CommConversation(this, CommConversation.ConversationType.EngineeringManagerComplains, Loc.Get(42, "worker"), Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
          cm.macros = new Dictionary<string, string>();
          cm.macros.Add("THISBOX", simulation.ThisBox);
          cm.macros.Add("NAME", WorkerName);
          cm.macros.Add("TRACK", site.FriendlyName);
          cm.OnResult += complainResult;
          cm.Call(simulation.TranslateTrackToPhone(Site), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
        }

        /// <summary>
        /// Ack and Indeterminate both cost the catenary-mistake salary penalty. Cancel ends the
        /// game at once. Deny only clears Calling.
        /// </summary>
        private void complainResult(CommConversation.CommResult result)
        {
          Calling = false;
          if (result == CommConversation.CommResult.Ack)
          {
            simulation.salary.Update(Salary.SalaryValues.EngineeringWorksCatenaryMistake);
          }
          if (result == CommConversation.CommResult.Cancel)
          {
            simulation.EndSevere(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(17, "OK"), simulation.Loc.Get(80, "You failed to ensure that the catenary was unpowered before earthing occurred.  You are FIRED!"));
          }
          if (result == CommConversation.CommResult.Indeterminate)
          {
            simulation.salary.Update(Salary.SalaryValues.EngineeringWorksCatenaryMistake);
          }
        }
        /// <summary>
        /// Ack starts the job and raises started. Deny pushes StartTime 120 to 239 seconds past
        /// now; the job stays retryable only if six minutes still fit before EndTime. For example,
        /// a start of 10:03 plus six minutes is 10:09, which keeps the job if EndTime is 10:10 and
        /// marks it Stale if EndTime is 10:08. Indeterminate repeats the request.
        /// </summary>
        void c_OnResult(CommConversation.CommResult result)
        {
          Calling = false;
          if (Type == EngineeringWorkType.CatenaryEarthing)
          {
            if (result == CommConversation.CommResult.Ack)
            {

              Active = true;
              // The handler stays subscribed after it runs; once both deadlines are reset to
              // MaxValue it does nothing.
              simulation.timer.onTimeChange += timer_onTimeChange;
              // Next's upper bound is exclusive, so earthing comes 60 to 119 seconds after the
              // call is accepted.
              TimeToEarth = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60, 120));
              simulation.salary.Update(Salary.SalaryValues.ApprovedEngWorks);
              if (started!=null)
                started(this);
            }
            if (result == CommConversation.CommResult.Deny)
            {
              Random r = new Random();
              int plus = r.Next(120, 240);
              StartTime = simulation.timer.Now.AddSeconds(plus);
              if (StartTime.AddMinutes(6) < EndTime)
              {
                Active = false;
              }
            else
			{
				Stale = true;
			}
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
              InitiateCall();
            }
          }
          else
          {
            if (result == CommConversation.CommResult.Ack)
            {
              Active = true;
              // The possession is granted on the track itself, not just recorded on the item.
              Site.PossessionGiven = true;

              simulation.salary.Update(Salary.SalaryValues.ApprovedEngWorks);
              if (started!=null)
                started(this);
            }
            if (result == CommConversation.CommResult.Deny)
            {
              Random r = new Random();
              int plus = r.Next(120, 240);
              StartTime = simulation.timer.Now.AddSeconds(plus);
              if (StartTime.AddMinutes(6) < EndTime)
              {
                Active = false;
              }
              else
              {
                Stale = true;
              }
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
              InitiateCall();
            }
          }
        }

        /// <summary>
        /// Each deadline is reset to MaxValue before its action runs, so the action fires once. A
        /// successful earth schedules the complaint 60 to 119 seconds later. The complaint is
        /// checked in the same tick, after the earthing step.
        /// </summary>
        internal void timer_onTimeChange(object sender, Common.Helpers.TimeChangeEventArgs e)
        {

          if (simulation.timer.Now > TimeToEarth)
          {
            TimeToEarth = DateTime.MaxValue;
            bool res = Site.CatenaryGroup.Earth();
            if (res)
            {
              TimeToComplainAboutElectrocution = simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(60, 120));
            }

          }
          if (simulation.timer.Now > TimeToComplainAboutElectrocution)
          {
            TimeToComplainAboutElectrocution = DateTime.MaxValue;
            Calling = true;
            ComplainCall();
          }

        }

        /// <summary>
        /// Both branches undo the work on the track right after placing the call, without waiting
        /// for the dispatcher's answer. For earthing, Tag carries the track to c_OnResultSenderTag.
        /// </summary>
        internal void EndCall()
        {
          Calling = false;
          if (Type == EngineeringWorkType.CatenaryEarthing)
          {

            CommConversation cm = new CommConversation(this, CommConversation.ConversationType.EngineeringManagerEndsCatenaryEarthing, Loc.Get(42, "worker"), Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            cm.macros = new Dictionary<string, string>();
            cm.macros.Add("THISBOX", simulation.ThisBox);
            cm.macros.Add("NAME", WorkerName);
            cm.macros.Add("TRACK", site.FriendlyName);
            cm.macros.Add("GROUP", Site.CatenaryGroup.Name);
            cm.Tag = Site;
            cm.OnResultSenderTag += c_OnResultSenderTag;
            cm.Call(simulation.TranslateTrackToPhone(Site), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
            // Runs even if the end-of-work conversation later comes back Indeterminate and is
            // repeated.
            Site.CatenaryGroup.UnEarth();
          }
          else
          {
            CommConversation cm = new CommConversation(this, CommConversation.ConversationType.EngineeringManagerEndsTrackPossession, Loc.Get(42, "worker"), Loc.Get(0, "Dispatcher") + " " + simulation.ThisBox, simulation);
            cm.macros = new Dictionary<string, string>();
            cm.macros.Add("THISBOX", simulation.ThisBox);
            cm.macros.Add("NAME", WorkerName);
            cm.macros.Add("TRACK", Site.FriendlyName);
            cm.OnResultSenderTag += c_OnResultSenderTag;
            cm.Call(simulation.TranslateTrackToPhone(Site), CommSystem.Transceivers.Track, CommSystem.Transceivers.Dispatcher);
            Site.PossessionGiven = false;
          }

        }

        /// <summary>
        /// On Ack for earthing, the tagged track's catenary group is re-enabled unless the
        /// CATENARYEXPERT setting is true; that setting must be present and boolean for the cast to
        /// work. Ack then raises completed. Indeterminate repeats EndCall, which places a new call
        /// and undoes the work again.
        /// </summary>
        void c_OnResultSenderTag(CommConversation conversation, CommConversation.CommResult result, object tag)
        {
          if (Type == EngineeringWorkType.CatenaryEarthing)
          {
            if (result == CommConversation.CommResult.Ack)
            {
              // The cast throws if the setting is missing or is not a bool.
              if (!(bool)simulation.Settings["CATENARYEXPERT"])
              {
                Track t = tag as Track;
                t.CatenaryGroup.Enable();
              }
              if (completed != null)
                completed(this);
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
              EndCall();
            }
          }
          else
          {
            if (result == CommConversation.CommResult.Ack)
            {   
              Active = true;

              if (completed != null)
                completed(this);
            }
            if (result == CommConversation.CommResult.Indeterminate)
            {
              EndCall();
            }

          }
        }

        /// <summary>
        /// Copies the saved fields straight into the backing fields. The site is looked up by its
        /// description through the parameter, which hides the static simulation inside this method.
        /// ID and workerName are left as they are.
        /// </summary>
        internal void Load(Serialization.SimLoadSave.EngWorkData data,Sim simulation)
        {
          active = data.active;
          calling = data.calling;
          complete = data.complete;
          endTime = data.endTime;
          Site = simulation.TrackByDescription(data.site);
          stale = data.stale;
          startTime = data.startTime;
          timeToComplainAboutElectrocution = data.timeToComplainAboutElectrocution;
          timeToEarth = data.timeToEarth;
          type = (EngineeringWorkType)data.type;
        
        }

        /// <summary>
        /// Set 60 to 119 seconds ahead when an earthing request is accepted; MaxValue means no
        /// earthing is pending.
        /// </summary>
        internal DateTime TimeToEarth
        {
          get { return timeToEarth; }
          set { timeToEarth = value; }
        }

        /// <summary>
        /// Set only after a successful earth; MaxValue means no complaint is pending.
        /// </summary>
        internal DateTime TimeToComplainAboutElectrocution
        {
          get { return timeToComplainAboutElectrocution; }
          set { timeToComplainAboutElectrocution = value; }
        }

        private string workerName;
        /// <summary>
        /// Puts the work into effect at once, with no conversation. For earthing, a true result
        /// from Earth is reported as a scenario error. The bare block after it always runs, so
        /// started is raised either way.
        /// </summary>
        internal void PreStart()
        {
          if (this.Type == EngineeringWorkType.CatenaryEarthing)
          {

            Active = true;
            bool res = Site.CatenaryGroup.Earth();
            if (res)
            {
              MessageBox.Show("Scenario Error:  Catenary for track " + Site.Description + " not disabled for earthing already in progress!");
            }
            {
              if (started != null)
                started(this);
            }
          }
          else
          {
            Active = true;
            Site.PossessionGiven = true;

            {
              if (started != null)
                started(this);
            }

          }
        }
      


        /// <summary>
        /// Reattaches this item's result handlers to an existing conversation according to its
        /// type. Request conversations go to c_OnResult, end-of-work conversations go to
        /// c_OnResultSenderTag, and complaints go to complainResult. Any other type gets no
        /// handler.
        /// </summary>
        internal void ConnectConversation(CommConversation conversation)
        {
            switch (conversation.Type)
            {
                case CommConversation.ConversationType.EngineeringManagerRequestsTrackPossession:
                    conversation.OnResult += c_OnResult;
                    break;
                case CommConversation.ConversationType.EngineeringManagerEndsTrackPossession:
                    conversation.OnResultSenderTag += c_OnResultSenderTag;
                    break;

                case CommConversation.ConversationType.EngineeringManagerEndsCatenaryEarthing:
                    conversation.OnResultSenderTag += c_OnResultSenderTag;
                    break;

                case CommConversation.ConversationType.EngineeringManagerRequestsCatenaryEarthing:
                    conversation.OnResult += c_OnResult;
                    break;
                case CommConversation.ConversationType.EngineeringManagerComplains:
                    conversation.OnResult += complainResult;
                    break;

            }
        }


    }
}
