/*
 * Routes radio-style conversations between the simulation and named endpoint elements, and rings
 * while calls are waiting. Endpoints sit in a hashtable keyed by ID. Incoming conversations are
 * queued on an endpoint, and outgoing ones go into a separate queue. A private timer, paused and
 * resumed with the simulation timer, checks on each tick whether any endpoint has waiting
 * conversations and plays the ring sound while Lit is above zero. Message and button text is
 * looked up in a per-language token dictionary, filled in with conversation macros and passed to
 * the UI through events. Waiting conversations can be saved and later rebuilt and reattached to
 * their callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Common.Helpers;
using SimpleSignals.Serialization;
using SimpleSignals.Simulation;
using SimpleSignals.UI;

namespace SimpleSignals.Comm
{
    public class CommSystem
    {
        public event CommunicationIncomingMessage onCommunicationIncomingMessage;
        public event CommunicationOutgoingMessage onCommunicationOutgoingMessage;
        public event CommunicationComplete onCommunicationComplete;
        public event CommunicationInterrupted onCommunicationInterrupted;

        public event ButtonRequested buttonRequested;
        public event ButtonRequestedWithTag buttonRequestedWithTag;
        public event ConversationBitFloated conversationBitFloated;
        public event TerminateConversation conversationTerminated;

        public enum Transceivers { Neighbour, Block, Track, Signal, Dispatcher }
        public enum MessageDirection { Incoming, Outgoing }

        public bool ringing;
        public bool ringRepeat;
        /// <summary>
        /// The time after which the next ring may start. Setting it to DateTime.MaxValue stops
        /// further rings until Lit rises again.
        /// </summary>
        private DateTime ringTarget;

        /// <summary>
        /// Filled by ConnectOut and emptied from the head by EndOutGoingConversation.
        /// </summary>
        private Queue<CommConversation> outgoing;

        /// <summary>
        /// Not assigned in this class. KeysNeutral and ElementWithName need it set before use.
        /// </summary>
        public List<Element> elements;

        /// <summary>
        /// Keyed by endpoint ID. Every value is cast to Element when read, so anything else stored
        /// here fails at that cast.
        /// </summary>
        private readonly Hashtable endpoints;

        private Dictionary<string, string> bitTranslations;

        public Element unlockedElement;

        private Sim simulation;
        
        public Queue<CommConversation> Outgoing
        {
            get { return outgoing; }
            set { outgoing = value; }
        }

        /// <summary>
        /// True when no non-lamp element is Down or in Transition. Lamps never count, and an empty
        /// list gives true.
        /// </summary>
        public bool KeysNeutral
        {
            get
            {
                bool result = true;
                foreach (Element element in elements)
                    if (element.State == Element.ElementState.Down ||
                         element.State == Element.ElementState.Transition)
                        if (element.Type != Element.ElementType.Lamp)
                        {
                            result = false;
                            break;
                        }

                return result;
            }
        }

        private int lit;

        /// <summary>
        /// Counts lit calls. Negative values are dropped and leave lit unchanged. A rise, such as 2
        /// to 3, resets ringTarget to now so the next tick rings at once. A fall, such as 3 to 1,
        /// only stores the number.
        /// </summary>
        public int Lit
        {
            get { return lit; }
            set
            {
                if (value >= 0)
                {
                    if (value > lit)
                    {
                        ringTarget = commSystemTimer.Now;
                        Ringing = value > 0;

                        // With this setting on, a new call brings up the communication form if it
                        // is hidden.
                        if ((bool)simulation.Settings["COMMUNICATIONAUTOHIDEEXPERT"])
                        {
                            if (!simulation.commForm.Visible)
                            {
                                simulation.commForm.Show();
                                simulation.commForm.BringToFront();
                            }
                        }
                    }

                    lit = value;
                }
            }
        }

        public bool Ringing
        {
            get { return ringing; }
            set
            {
                if (ringing != value)
                    ringing = value;
            }
        }

        /// <summary>
        /// Exposes the simulation's timer, not the private ring timer.
        /// </summary>
        public SimTimer Timer { get { return simulation.timer; } }

        private bool locked;

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        /// <summary>
        /// Drives ring checks only. It keeps its own clock and follows the simulation timer's pause
        /// and resume.
        /// </summary>
        private SimTimer commSystemTimer;

        /// <summary>
        /// Registers itself as simulation.commSystem. LoadBits must run before any Translate call,
        /// because bitTranslations is not created here.
        /// </summary>
        public CommSystem(Sim simulation)
        {
            this.simulation = simulation;
            // The stored value is the inverse of the ring-once setting, so it is true when rings
            // should repeat.
            ringRepeat = !(bool)simulation.Settings["RINGONCEEXPERT"];

            commSystemTimer = new SimTimer(DateTime.Now, 200, 1d);
            commSystemTimer.OnTick += new SimTimerTick(commSystemTimer_OnTick);
            commSystemTimer.Start();
            simulation.timer.onPause += new OnPause(timer_onPause);
            simulation.timer.onResume += new OnResume(timer_onResume);

            simulation.commSystem = this;
            endpoints = new Hashtable();

            Outgoing = new Queue<CommConversation>();
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates compare by target and method.
        /// Simulation is cleared afterwards, so no member that reads it may run after Unload.
        /// </summary>
        public void Unload()
        {
            commSystemTimer.OnTick -= new SimTimerTick(commSystemTimer_OnTick);
            simulation.timer.onPause -= new OnPause(timer_onPause);
            simulation.timer.onResume -= new OnResume(timer_onResume);
            Outgoing.Clear();
            endpoints.Clear();
            simulation = null;
            commSystemTimer.Dispose();
        }

        private void timer_onResume(object sender)
        {
            commSystemTimer.Start();
        }

        private void timer_onPause(object sender)
        {
            commSystemTimer.Pause();
        }

        /// <summary>
        /// DoRingCheck runs first, so Lit drops to zero before the ring decision whenever no
        /// conversations wait anywhere.
        /// </summary>
        void commSystemTimer_OnTick(object sender, EventArgs e)
        {
            DoRingCheck();

            if (Ringing && Lit > 0)
            {
                // A sound is only started once the target time has passed and that sound is not
                // already playing, so ticks never stack sounds.
                if (ringTarget < commSystemTimer.Now)
                {
                    if ((bool)simulation.Settings["RINGNONANNOYINGEXPERT"])
                    {
                        if (!simulation.soundManager.IsPlaying("altring"))
                        {
                            simulation.soundManager.Play("altring");

                            if (ringRepeat)
                                ringTarget = commSystemTimer.Now.AddSeconds(simulation.soundManager.LengthOf("altring") * 6);
                            else ringTarget = DateTime.MaxValue;
                        }
                    }
                    else
                    {
                        if (!simulation.soundManager.IsPlaying("Ring"))
                        {
                            simulation.soundManager.Play("Ring");

                            if (ringRepeat)
                                ringTarget = commSystemTimer.Now.AddSeconds(simulation.soundManager.LengthOf("Ring") * 2.25);
                            else ringTarget = DateTime.MaxValue;
                        }
                    }
                }
            }
            else if (Lit == 0)
                Ringing = false;
        }

        /// <summary>
        /// Adds up the waiting conversations of every endpoint. A total of zero with Lit positive
        /// resets Lit to 0. That is not a rise, so no ring is triggered.
        /// </summary>
        private void DoRingCheck()
        {
            int waiting = 0;
            IDictionaryEnumerator ie = endpoints.GetEnumerator();

            while(ie.MoveNext())
            {
                Element elem = (Element)ie.Value;

                waiting += elem.waitingConversations.Count;
            }

            if(waiting == 0 && Lit > 0)
                Lit = 0;
        }

        /// <summary>
        /// Reads and writes the table directly. A missing key reads as null, and the setter skips
        /// the Simulation assignment that AddEndPoint makes.
        /// </summary>
        public object this[string key]
        {
            get
            {
                return endpoints[key];
            }
            set
            {
                endpoints[key] = value;
            }
        }

        /// <summary>
        /// A duplicate ID is ignored, so the first registration wins. The stored value is given the
        /// simulation reference.
        /// </summary>
        public void AddEndPoint(string ID, object value)
        {
            if (!Contains(ID))
            {
                endpoints.Add(ID, value);
                Element element = value as Element;
                element.Simulation = simulation;
            }
        }

        public bool Contains(string ID)
        {
            return endpoints.Contains(ID);
        }

        /// <summary>
        /// An unknown name drops the conversation silently. Otherwise the endpoint name is recorded
        /// before the conversation is queued on that element.
        /// </summary>
        internal void Connect(string fromName, Transceivers from, 
            CommConversation conversation)
        {
            if (Contains(fromName))
            {
                Element element = (Element)endpoints[fromName];
                
                conversation.EndPointName = fromName;
                element.QueueConversation(conversation);
            }
        }

        /// <summary>
        /// The conversation is not handed to the endpoint. It only goes into Outgoing, and only if
        /// the name is registered.
        /// </summary>
        internal void ConnectOut(string toName, Transceivers from, 
            CommConversation conversation)
        {
            if (Contains(toName))
            {
                Element element = (Element)endpoints[toName];

                conversation.EndPointName = toName;
                QueueOutgoing(conversation);
            }
        }

        private void QueueOutgoing(CommConversation conversation)
        {
            Outgoing.Enqueue(conversation);
        }

        /// <summary>
        /// The token is translated first and then macros are applied, so macros inside translated
        /// text are filled. Both listeners get the same final text.
        /// </summary>
        public void FloatBit(string sender, string text, CommConversation conversation)
        {
            string b = StringHelper.MacroReplace(Translate(text), conversation.macros);

            if (conversationBitFloated != null)
                conversationBitFloated(conversation.Channel, sender, b);

            if (onCommunicationIncomingMessage != null)
                onCommunicationIncomingMessage(conversation,
                    conversation.Channel, sender, b);
        }

        /// <summary>
        /// Only raises the event. It does not touch Outgoing, unlike EndOutGoingConversation.
        /// </summary>
        public void EndConversation(CommConversation conversation)
        {
            if (conversationTerminated != null)
                conversationTerminated(conversation);
        }

        /// <summary>
        /// Uses the first languageset whose id matches and maps each child's name attribute to its
        /// inner text. An unknown language gives an empty dictionary. A duplicate name makes
        /// Dictionary.Add throw. Every languageset needs an id attribute, and every child needs a
        /// name attribute.
        /// </summary>
        public static Dictionary<string, string> GetCommunicationDictionary(string Language,
            XmlDataDocument communicationStrings)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            XmlNodeList languages = communicationStrings.GetElementsByTagName("languageset");

            XmlNode selectedLanguage = null;

            foreach (XmlNode id in languages)
                if (id.Attributes["id"].Value == Language)
                {
                    selectedLanguage = id;
                    break;
                }

            if (selectedLanguage != null)
                foreach (XmlNode n in selectedLanguage.ChildNodes)
                {
                    dict.Add(n.Attributes["name"].Value, n.InnerText);
                }

            return dict;
        }

        internal void LoadBits(string Language, XmlDataDocument communicationStrings)
        {
            bitTranslations = GetCommunicationDictionary(Language, communicationStrings);
        }

        /// <summary>
        /// A missing token returns a visible marker instead of throwing. For example, "Foo" yields
        /// "*** Token Foo not found ***".
        /// </summary>
        internal string Translate(string bit)
        {
            if (bitTranslations.ContainsKey(bit))
                return bitTranslations[bit];
            else return "*** Token " + bit + " not found ***";
        }

        /// <summary>
        /// The first lock wins, and later calls return while Locked is set. An incoming call locks
        /// to its endpoint and a call out locks to its start point. An unknown name still locks,
        /// with unlockedElement null.
        /// </summary>
        internal void Lock(CommConversation conversation)
        {
            if (Locked || conversation == null)
                return;

            if (!conversation.CallingOut)
                unlockedElement = (Element)endpoints[conversation.EndPointName];
            else unlockedElement = (Element)endpoints[conversation.StartPointName];

            Locked = true;
        }

        internal void Unlock()
        {
            unlockedElement = null;
            Locked = false;
        }

        /// <summary>
        /// Returns the first element in list order whose Name or NameB matches, or null if none
        /// does.
        /// </summary>
        private Element ElementWithName(string p)
        {
            Element result = null;

            foreach (Element element in elements)
                if (element.Name == p || element.NameB == p)
                {
                    result = element;
                    break;
                }

            return result;
        }

        /// <summary>
        /// Sends the text untranslated and with no macros, using an empty channel and sender.
        /// </summary>
        internal void FloatMsg(string p, CommConversation commConversation)
        {
            if (conversationBitFloated != null)
                conversationBitFloated("", "", p);
        }

        /// <summary>
        /// Removes whatever is at the head of Outgoing rather than searching for the given
        /// conversation. An empty queue is tolerated.
        /// </summary>
        internal void EndOutGoingConversation(CommConversation commConversation)
        {
            if (Outgoing.Count > 0)
                Outgoing.Dequeue();

            if (conversationTerminated != null)
                conversationTerminated(commConversation);
        }

        /// <summary>
        /// Does nothing, including the macro update, when nobody listens. replace needs at least
        /// two entries, key then value, and an existing macro with that key is overwritten.
        /// </summary>
        internal void RequestMacroButton(string buttonID, string[] replace, int nextState, CommConversation commConversation, object Tag)
        {
            if (buttonRequestedWithTag == null)
                return;

            if (commConversation.macros.ContainsKey(replace[0]))
                commConversation.macros.Remove(replace[0]);

            commConversation.macros.Add(replace[0], replace[1]);
            buttonRequestedWithTag(null, StringHelper.MacroReplace(Translate(buttonID), commConversation.macros), nextState, commConversation, Tag);
        }

        /// <summary>
        /// Returns early without a subscriber. The label is translated and then filled from the
        /// conversation's macros.
        /// </summary>
        public void RequestButton(string buttonID, int nextState, CommConversation conversation)
        {
            if (buttonRequested == null)
                return;

            buttonRequested(null, StringHelper.MacroReplace(Translate(buttonID), conversation.macros), nextState, conversation);
        }

        public void RequestCancelButton(int nextState, CommConversation conversation)
        {
            if (buttonRequested == null)
                return;

            buttonRequested(null, RandomCancelButton(), nextState, conversation);
        }

        /// <summary>
        /// NUM_CANCELS must translate to an integer string; the marker text for a missing token
        /// makes Convert.ToInt32 throw. For example, "3" picks Cancel_0, Cancel_1 or Cancel_2,
        /// because Random.Next excludes the bound.
        /// </summary>
        private string RandomCancelButton()
        {
            Random random = new Random();

            int cancel = random.Next(Convert.ToInt32(Translate("NUM_CANCELS")));

            return Translate("Cancel_" + cancel);
        }

        /// <summary>
        /// Lit is left alone. Only a rise in Lit sets Ringing again, so silence lasts until a new
        /// call arrives.
        /// </summary>
        internal void silence()
        {
            if (Ringing)
                Ringing = false;
        }

        /// <summary>
        /// Every endpoint holding the consist advances and drops that conversation, and each counts
        /// as one call. If subtracting the count would take Lit below zero, the Lit setter ignores
        /// the result.
        /// </summary>
        internal void CancelCallFromTrain(string consistID)
        {
            int calls = 0;
            foreach (Element e in endpoints.Values)
                if (e.ContainsConsistID(consistID))
                {
                    e.TriggerNext();
                    e.RemoveConversation(consistID);

                    calls++;
                }

            Lit -= calls;
        }

        internal void OnCommunicationComplete(CommConversation commConversation)
        {
            if (onCommunicationComplete != null)
                onCommunicationComplete(commConversation);
        }

        internal void OnCommunicationInterrupted(CommConversation commConversation)
        {
            if (onCommunicationInterrupted != null)
                onCommunicationInterrupted(commConversation);
        }

        internal void OnCommunicationOutgoingMessage(CommConversation commConversation, string channel, string sender, string message)
        {
            if (onCommunicationOutgoingMessage != null)
                onCommunicationOutgoingMessage(commConversation, channel, sender, message);
        }

        /// <summary>
        /// False for an unknown name or for an endpoint with no waiting conversations.
        /// </summary>
        internal bool IsCalling(string endpointName)
        {
            bool result = false;

            Element point = null;

            if (endpoints.ContainsKey(endpointName))
                point = (Element)endpoints[endpointName];

            if (point != null)
                if (point.waitingConversations.Count > 0)
                    result = true;

            return result;
        }

        /// <summary>
        /// Flattens every endpoint's waiting conversations. Endpoint order follows hashtable
        /// enumeration, not registration order.
        /// </summary>
        public CommConversation[] ToArray()
        {
            List<CommConversation> calls = new List<CommConversation>();
            IDictionaryEnumerator ie = endpoints.GetEnumerator();

            while (ie.MoveNext())
            {
                Element e = (Element)ie.Value;
                calls.AddRange(e.waitingConversations.ToArray());
            }

            return calls.ToArray();
        }

        /// <summary>
        /// Each endpoint's queue is copied to an array and each conversation saves itself in queue
        /// order. Every endpoint gets an entry, even with no calls waiting.
        /// </summary>
        internal void Save(SimLoadSave saveObj)
        {
            IDictionaryEnumerator ie = endpoints.GetEnumerator();

            while (ie.MoveNext())
            {
                string endpointName = (string)ie.Key;
                Element endpoint = (Element)ie.Value;

                Queue<SimLoadSave.ConversationData> conversationDataList = new Queue<SimLoadSave.ConversationData>();
                CommConversation[] conversations = new CommConversation[endpoint.waitingConversations.Count];
                endpoint.waitingConversations.CopyTo(conversations, 0);
                foreach (CommConversation conversation in conversations)
                    conversationDataList.Enqueue(conversation.Save());

                saveObj.conversationDataList.Add(endpointName, conversationDataList);
            }
        }

        /// <summary>
        /// Endpoints must already be registered, since a missing name leaves endpoint null.
        /// Dequeuing empties the saved queues in saveObj. Each conversation is rebuilt, reattached
        /// to its caller and queued in its saved order.
        /// </summary>
        internal void Load(SimLoadSave saveObj)
        {
            foreach (KeyValuePair<string, Queue<SimLoadSave.ConversationData>> kvp in saveObj.conversationDataList)
            {
                string endpointName = kvp.Key;
                Element endpoint = (Element)endpoints[endpointName];

                Queue<SimLoadSave.ConversationData> conversationDataList = kvp.Value;
                while (conversationDataList.Count > 0)
                {
                    SimLoadSave.ConversationData data = conversationDataList.Dequeue();
                    CommConversation conversation = new CommConversation(data, simulation);
                    ReconnectConversation(conversation, data);
                    endpoint.QueueConversation(conversation);
                }
            }
        }

        /// <summary>
        /// Dispatches on the saved caller type. An unrecognised type leaves the conversation
        /// unattached. Every spawn stack whose name matches gets connected, because the loop does
        /// not stop at the first match.
        /// </summary>
        private void ReconnectConversation(CommConversation conversation,
            SimLoadSave.ConversationData data)
        {
            if (data.callerType == "GreasingTour")
                simulation.greasing.ConnectConversation(conversation, data.resultType, data.callerID);
            else if (data.callerType == "Consist")
                simulation.consistList.ConnectConversation(conversation, data.resultType, data.callerID);
            else if (data.callerType == "EngineeringWorkItem")
                simulation.works.ConnectConversation(conversation, data.resultType, data.callerID);
            else if (data.callerType == "SpawnStack")
            {
                foreach (SimpleSignals.Infrastructure.SpawnStack stack in simulation.spawnStacks)
                    if (stack.Name == data.callerID)
                        stack.ConnectConversation(conversation, data.resultType);
            }
            else if (data.callerType == "Sim")
                simulation.ConnectConversation(conversation, data.resultType, data.callerID);
            else if (data.callerType == "Schedule")
                simulation.schedule.ConnectConversation(conversation, data.resultType, data.callerID);
        }
    }
}
