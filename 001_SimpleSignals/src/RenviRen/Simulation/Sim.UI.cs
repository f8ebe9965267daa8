/*
 * Builds and wires much of a simulation's runtime state from panel resources and a movement-order
 * database. Resource strings and objects from rmPanel supply the greasing tours, routes, flanking
 * protections, visibility groups and catenary groups as XML or text, and each is parsed into lists
 * or helper objects kept on the Sim. The linking methods resolve name strings on send buttons and
 * switch keys into object references, and they need the switches, switch keys and send buttons to
 * be loaded first. Loading orders reads five MovementType slices into the shared MovementOrders
 * list. LinkOrders then chains them by predecessor ID and attaches each chain to a timetable item,
 * or parks it in SoftOrders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Xml;
using System.Windows.Forms;
using Common.Debug;
using SimpleSignals.UI;
using SimpleSignals.UI.Buttons;
using SimpleSignals;

namespace SimpleSignals.Simulation
{
    public partial class Sim
    {
        /// <summary>
        /// For each send button, resolves its switchKeyLinks strings into SwitchKey references by
        /// exact Description match and marks each matched key as having a send button. The button's
        /// previous switchKeys array is replaced, not merged.
        /// </summary>
        private void LinkSendButtonsToSwitchKeys()
        {
            if (this.debug) console.Write("Linking send buttons to switchkeys", Severity.Debug);

            foreach (SendButton sb in sendbuttons)
            {
                // Collects every key matched by every link of this button; if two keys share a
                // description, both are added.
                List<SwitchKey> keys = new List<SwitchKey>();

                // linkMade is only set true when debug is on, so the warning below is computed and
                // shown only in debug mode.
                bool linkMade;
                foreach (string link in sb.switchKeyLinks)
                {
                    linkMade=false;
                    if(debug) linkMade=false;
                    // The search does not stop at the first match, so each link can contribute
                    // several keys.
                    foreach (SwitchKey sk in switchKeys)
                    {
                        if (sk.Description == link)
                        {
                            keys.Add(sk);
                            sk.HasSendButton = true;
                            if (debug) linkMade = true;
                        }
                    }
                    if (debug && !linkMade)
                        console.Write("Could not link SendButton located at " + sb.Location.X + "," + sb.Location.Y, Severity.Warning);
                }
                // A button whose links all fail ends up with an empty array, not null.
                sb.switchKeys = keys.ToArray();
            }
        }
        /// <summary>
        /// Resolves each switch key's LinkedSwitchName into a switch object, then applies any
        /// scenario preset for that switch. Keys with no matching switch keep a null LinkedSwitch
        /// and are reported only in debug mode.
        /// </summary>
        private void LinkSwitchKeysToSwitches()
        {
            if ((debug) && (console != null)) console.Write("Linking switchkeys to switches...", Severity.Debug);

            foreach (SwitchKey switchKey in switchKeys)
            {
                switchKey.LinkedSwitch = Linking.SwitchWithName(switches, switchKey.LinkedSwitchName);

                // Check whether there is a scenario that says so
                if (this.Scenario != null)
                {
                    // Scenario entries are matched on the switch name, not the key description.
                    // Only the first matching entry is applied, because of the break.
                    foreach (ScenarioSwitchKeys scenarioKey in this.Scenario.SwitchKeys)
                    {
                        if (scenarioKey.key == switchKey.LinkedSwitchName)
                        {
                            // SetImmediate is used so the scenario state holds from the start. The
                            // value is applied even if the lookup above found no switch.
                            switchKey.SetImmediate(scenarioKey.state);
                            break;
                        }
                    }

                }

                if ((switchKey.LinkedSwitch == null) && (debug)) console.Write("Switchkey " + switchKey.Description + " is unlinked.", Severity.Warning);
            }
        }
        /// <summary>
        /// Returns the spawn-point tracks whose neighbour part of the description equals the given
        /// destination. The destination is upper-cased, but the description is compared as stored,
        /// so it only matches descriptions written in upper case.
        /// </summary>
        internal List<Track> GetTracksOfDestination(string destination)
        {
            List<Track> retVal = new List<Track>();
            destination = destination.ToUpperInvariant();

            for (int i = 0; i < tracks.Count; i++)
            {
                if ((tracks[i].TrackType == Track.Type.SpawnPoint) && (NeighbourName(tracks[i].Description) == destination))
                {
                    retVal.Add(tracks[i]);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the text between the first and the last underscore. For example, "SPAWN_NORTH_2"
        /// gives start 6 and end 11, so Substring(6, 5) yields "NORTH". A name with no underscore
        /// gives start 0 and end -1. A name with one underscore gives an end before the start. In
        /// both cases the length is negative and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public String NeighbourName(string name)
        {
            int start = name.IndexOf("_") + 1;
            int end = name.LastIndexOf("_");
            return name.Substring(start, (end - start));
        }

        #region Load Communications Panel

        /// <summary>
        /// Creates the communications form and fills it with the neighbour, signal, track and block
        /// lists computed below, then calls LoadCall and Bevel after the lists are in place. The
        /// transceiver panel is created last and only receives the Sim.
        /// </summary>
        private void LoadCommPanel()
        {
            commForm = new CommunicationsForm(rmSystem, this, parent);
            commForm.LoadNeighbours(this.FindNeighbours());
            commForm.LoadSignals(this.FindSignals());
            commForm.LoadTracks(this.FindTracks());
            commForm.LoadBlocks(this.FindBlocks());
            commForm.LoadCall();
            commForm.Bevel();
            transForm = new TransceiverCommPanel(this);
        }

        /// <summary>
        /// Gathers the distinct neighbour names taken from every track whose description starts
        /// with "SPAWN", in title case. The Contains check runs on the title-cased form, so
        /// "SPAWN_NORTH_1" and "SPAWN_NORTH_2" add a single entry.
        /// </summary>
        private List<string> FindNeighbours()
        {
            List<string> neighbours = new List<string>();

            foreach (Track t in tracks)
            {
                if (t.Description.StartsWith("SPAWN"))
                {
                    string neighbourName = this.NeighbourName(t.Description);
                    if (!neighbours.Contains(Common.Helpers.StringHelper.TitleCase(neighbourName)))
                        neighbours.Add(Common.Helpers.StringHelper.TitleCase(neighbourName));
                }
            }

            return neighbours;
        }

        /// <summary>
        /// Lists the short description of every section in section order, without removing
        /// duplicates.
        /// </summary>
        private List<string> FindBlocks()
        {
            List<string> blocks = new List<string>();

            foreach (Section s in this.sections)
            {
                blocks.Add(s.ShortDescription);
            }

            return blocks;
        }

        /// <summary>
        /// Only signals with both coordinates at zero or above are listed. A negative X or Y leaves
        /// the signal out of the communications panel.
        /// </summary>
        private List<string> FindSignals()
        {
            List<string> retVal = new List<string>();

            foreach (Signal signal in signals)
            { 
                System.Drawing.Point location = signal.Location;
                if (location.X > -1)
                {
                    if (signal.Location.Y > -1)
                    {
                        retVal.Add(signal.Description);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Selects boundary tracks that are not block sections and have no section on either side,
        /// and returns their friendly names.
        /// </summary>
        private List<string> FindTracks()
        {
            List<string> retVal = new List<string>();
            foreach (Track track in tracks)
            {
                if ((!track.IsBlockSection) && (track.TrackType == Track.Type.Boundary) && (track.sectionLeft == null) && (track.sectionRight == null))
                {
                    retVal.Add(track.FriendlyName);
                }
            }
            return retVal;
        }

        #endregion

        #region Load Greasing and Engineering Works

        /// <summary>
        /// Parses the "greasingTours" string resource as XML and builds the greasing manager, using
        /// the SWITCHGREASING setting unboxed as an int. A missing or malformed resource makes
        /// LoadXml throw.
        /// </summary>
        private void LoadGreasing()
        {
            System.Xml.XmlDataDocument greasingDoc = new System.Xml.XmlDataDocument();
            string str = rmPanel.GetString("greasingTours");
            greasingDoc.LoadXml(str);
            greasing = new GamePlay.Greasing(this, (int)Settings["SWITCHGREASING"]);
            greasing.Load(greasingDoc);
            // The handler is attached before any scheduling, so updates produced by
            // ScheduleGreasing below reach greasingAdded.
            greasing.greasingUpdated += new GamePlay.GreasingUpdated(greasing_greasingUpdated);
            // While loading, no greasing is scheduled here; scheduling only happens at load time
            // when the Loading flag is off.
            if (!this.Loading)
            {
                greasing.ScheduleGreasing(timer.Now);
            }
        }

        /// <summary>
        /// Creates the engineering works manager with the given probability and scenario,
        /// subscribes to its updates, and runs an initial Update only when not loading.
        /// </summary>
        private void LoadEngineeringWorks(int probability, Scenario scenario)
        {
            works = new GamePlay.EngineeringWorks(probability, this, scenario);
            works.engineeringWorksUpdated += new GamePlay.EngineeringWorksUpdated(works_engineeringWorksUpdated);
            if (!this.Loading)
            {
                works.Update();
            }
        }

        /// <summary>
        /// Forwards each engineering work item to workAdded. The null check skips the call when
        /// nothing has subscribed, which would otherwise throw NullReferenceException.
        /// </summary>
        private void works_engineeringWorksUpdated(GamePlay.EngineeringWorkItem item)
        {
            if (workAdded != null)
                workAdded(item);
        }

        /// <summary>
        /// Re-raises greasing updates through greasingAdded, guarded against having no subscribers
        /// in the same way.
        /// </summary>
        private void greasing_greasingUpdated(GamePlay.Greasing sender)
        {
            if (greasingAdded != null)
                greasingAdded(sender);
        }

        #endregion

        #region Load Catenary System

        /// <summary>
        /// The catenary system must be constructed before Initialise is called; it receives the Sim
        /// and both resource managers.
        /// </summary>
        private void LoadCatenarySystem()
        {
            this.catenarySystem = new Infrastructure.CatenarySystem(this, rmSystem,rmPanel);
            catenarySystem.Initialise();
        }

        #endregion

        #region Load Routes

        /// <summary>
        /// Replaces the route list and clears the active routes before reading the "routes"
        /// resource. A missing resource shows an error box and leaves an empty route list instead
        /// of throwing.
        /// </summary>
        public void LoadRoutes()
        {
            this.routeList = new Interlocking.RouteList(this);
            this.activeRoutes = new List<Interlocking.Route>();
            this.DebugLoading = false;

            // GetObject is cast to string, so a resource of another type throws
            // InvalidCastException rather than reaching the null branch.
            string routes = (string)rmPanel.GetObject("routes");

            if (routes != null)
            {
                this.routeList.LoadRoutes(routes);
            }
            else
            {
                MessageBox.Show("Route list not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Load groups

        /// <summary>
        /// Rebuilds the visibility groups from the "visibilitygroups" XML resource. Each Group
        /// element needs name, description and defaultVisibility attributes; a missing one throws
        /// NullReferenceException on .Value.
        /// </summary>
        public void LoadAndLinkGroups()
        {
            this.visibilityGroups = new List<VisibilityGroup>();
            XmlDocument xDoc = new XmlDocument();
            string str = rmPanel.GetString("visibilitygroups");
            xDoc.LoadXml(str);
            XmlNodeList groups = xDoc.GetElementsByTagName("Group");

            foreach (XmlNode group in groups)
            {
                string description = group.Attributes["description"].Value;
                string name = group.Attributes["name"].Value;
                double defaultVisibility = Convert.ToDouble(group.Attributes["defaultVisibility"].Value);

                VisibilityGroup grp = new VisibilityGroup(name, description,defaultVisibility);
                grp.Simulation = this;
                // Get the items for this group
                foreach(XmlNode item in group.ChildNodes)
                {
                    // Child elements named Track or Block add members by their name attribute;
                    // elements with any other name are ignored.
                    if(item.Name=="Track")
                        grp.AddTrack(item.Attributes["name"].Value);
                    if (item.Name == "Block")
                        grp.AddBlock(item.Attributes["name"].Value);
                }

            this.visibilityGroups.Add(grp);
            }

        }

        /// <summary>
        /// Rebuilds the catenary groups, and for non-expert players the super groups, from the
        /// "catenaryGroups" XML resource. Both lists are recreated each call, so the super group
        /// list is empty when the expert setting is on.
        /// </summary>
        public void LoadAndLinkCatenaryGroups()
        {
            this.catenaryGroups = new List<SimpleSignals.Infrastructure.CatenaryGroup>();
            this.catenarySuperGroups = new List<CatenarySuperGroup>();

            XmlDocument xDoc = new XmlDocument();
            string str = rmPanel.GetString("catenaryGroups");
            xDoc.LoadXml(str);
            XmlNodeList groups = xDoc.GetElementsByTagName("Group");

            foreach (XmlNode group in groups)
            {
                string description = group.Attributes["description"].Value;
                string name = group.Attributes["name"].Value;
                string colStr = group.Attributes["colour"].Value;
                // Drops the first character of the colour text, parses the rest as hex and forces
                // full opacity. For example, "#FF0000" parses to 0xFF0000, whose alpha byte is 0,
                // and the outer FromArgb makes it opaque red.
                System.Drawing.Color col = System.Drawing.Color.FromArgb(255,System.Drawing.Color.FromArgb(Convert.ToInt32(colStr.Substring(1),16 )));
                
                SimpleSignals.Infrastructure.CatenaryGroup grp = new SimpleSignals.Infrastructure.CatenaryGroup(name, description,col);
                grp.Simulation = this;

                // Get the items for this group
                foreach (XmlNode item in group.ChildNodes)
                {
                    if (item.Name == "Track")
                        grp.AddTrack(item.Attributes["name"].Value);
                    if (item.Name == "Block")
                    {
                        // A Block member is expanded into the descriptions of all tracks in that
                        // section, so the group stores only tracks.
                        Section block = this.SectionWithID(item.Attributes["name"].Value);
                        foreach (Track tr in block.Tracks)
                        {
                            grp.AddTrack(tr.Description);
                        }
                    }
                }

                this.catenaryGroups.Add(grp);
            }

            // there are additional groups for the catenary out at triggerpoints
            // that are defined in the panel file for non-expert players.
            if (!((Boolean)Settings["CATENARYEXPERT"]))
            {
                // Super groups come from the same document and refer to member groups by name
                // through MemberGroup children; other child elements are skipped.
                XmlNodeList superGroups = xDoc.GetElementsByTagName("SuperGroup");
                foreach (XmlNode group in superGroups)
                {
                    string description = group.Attributes["description"].Value;
                    string name = group.Attributes["name"].Value;
                   
                    CatenarySuperGroup grp = new CatenarySuperGroup(name, description);
                    grp.Simulation = this;

                    // Get the items for this group
                    foreach (XmlNode item in group.ChildNodes)
                    {
                        if (item.Name == "MemberGroup")
                            grp.AddGroup(item.Attributes["name"].Value);
                    }
                    this.catenarySuperGroups.Add(grp);
                }
            }
        }

        #endregion

        #region Load Flanking Protections

        /// <summary>
        /// Replaces the flank list and loads it from the "flanks" resource. A missing resource
        /// shows an error box and leaves an empty list.
        /// </summary>
        public void LoadFlanking()
        {
            this.flankList = new Interlocking.FlankList(this);
            this.DebugLoading = false;

            string flanks = (string)rmPanel.GetObject("flanks");

            if (flanks != null)
            {
                this.flankList.Load(flanks);
            }
            else
            {
                MessageBox.Show("Flanking Protections not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Load orders

        /// <summary>
        /// Resets both order collections and, when not loading, fills MovementOrders from the five
        /// MovementType values in turn before linking them into chains. During loading, both
        /// collections are left empty.
        /// </summary>
        public void LoadOrders(Scenario scenario, Common.Parsing.DBXFer transfer)
        {
            this.MovementOrders = new List<MovementOrders.MovementOrder>();
            this.SoftOrders = new Dictionary<string, MovementOrders.MovementOrderList>();

            if (!this.Loading)
            {
                // Types 0 to 2 are read by the loaders shown here, while types 3 and 4 go to
                // LoadUncoupling and LoadCalling. All five must finish before LinkOrders, because
                // a chain can mix order types.
                System.Data.OleDb.OleDbDataReader reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 0");
                this.LoadRenumbering(reader);
                reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 1");
                this.LoadTurnarounds(reader);
                reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 2");
                this.LoadCoupling(reader);
                reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 3");
                this.LoadUncoupling(reader);
                reader = transfer.Command("SELECT * FROM MovementOrders WHERE MovementType = 4");
                this.LoadCalling(reader);
                LinkOrders();
                reader.Dispose();
            }
        }
        
        /// <summary>
        /// Walks MovementOrders and, for each order with PredecessorID -1, builds a chain by
        /// repeatedly taking its successor. The chain is then attached to a timetable item, or
        /// stored in SoftOrders under the first order's Train_ID when no item is found.
        /// </summary>
        private void LinkOrders()
        {
            for (int i = 0; i < this.MovementOrders.Count; i++)
            {
                MovementOrders.MovementOrder current = this.MovementOrders[i];

                // if you start off the order-predecessing chain
                if (current.PredecessorID == -1)
                {
                    MovementOrders.MovementOrderList chain = new MovementOrders.MovementOrderList();
                    chain.AddLast(current);
                    MovementOrders.MovementOrder next = null;
                    MovementOrders.MovementOrder previous = current;
                    
                    // until we run out of successors
                    do
                    {
                        // GetNextOrder returns only the first order naming previous as its
                        // predecessor, so if several orders share a predecessor, only that first
                        // one is followed. The walk ends when no order names the last one added.
                        next = GetNextOrder(previous.ID);
                        previous = next;
                        if (next != null)
                            chain.AddLast(next);

                    }
                    while (next != null);

                    // From what instance will we take the orders?
                    MovementOrders.MovementOrder firstOrder = chain.First.Value;

                    // Look for the train whom these orders belong to
                    TimeTable.TimeTableItem tiTaItem = this.schedule.Find(firstOrder.Train_ID);
                    if (tiTaItem != null)
                    {
                        bool addChain = true;

                        // Check whether the train actually has a timetable item with such a database ID
                        if ((tiTaItem.DB_ID > 0) && (tiTaItem.DB_ID != firstOrder.DB_ID))
                        {
                            addChain = false;
                        }

                        // Assign the chain of Movement Orders to the timetable item
                        if (addChain)
                        {
                            tiTaItem.Orders = chain;
                        }
                    }
                    // Train not scheduled yet, soft link
                    else
                    {
                        // Only the first chain stored for a train ID is kept; later chains for the
                        // same ID are not added to SoftOrders.
                        if (!this.SoftOrders.ContainsKey(firstOrder.Train_ID))
                        this.SoftOrders.Add(firstOrder.Train_ID, chain);
                    }
                    tiTaItem = null;
                    // A second lookup by both train ID and DB_ID also assigns the chain. It runs
                    // whether or not the first lookup succeeded, so a matching item receives the
                    // chain even after a soft link.
                    tiTaItem = this.schedule.FindItem(firstOrder.Train_ID, firstOrder.DB_ID);
                        if (tiTaItem != null)
                        {
                            tiTaItem.Orders = chain;
                        }
                }
            }
        }
        
        /// <summary>
        /// Linear search returning the first order whose PredecessorID equals ID, or null if none
        /// does. The first match in list order wins.
        /// </summary>
        private MovementOrders.MovementOrder GetNextOrder(int ID)
        {
            MovementOrders.MovementOrder successorOrder = null;

            for (int i = 0; i < this.MovementOrders.Count; i++)
			{
			    if (this.MovementOrders[i].PredecessorID == ID)
                {
                    successorOrder = this.MovementOrders[i];
                    break;
                }
			}

            return successorOrder;
        }

        /// <summary>
        /// Reads renumbering rows into RenumberOrder objects. ID, Train_ID_SOFT, Predecessor_ID,
        /// RenumberID and OrderLocation are required and throw TimeTableException when null;
        /// Train_ID_HARD and OrderTrack are optional.
        /// </summary>
        private void LoadRenumbering(System.Data.OleDb.OleDbDataReader reader)
        {
            while (reader.Read())
            {
                bool addOrder;
                int id;
                string nID = "";
                // -1 marks "no hard train ID" and is also passed on to the order when the column
                // is null.
                int hardTrnID = -1;
                int pre_id;
                string renID;
                string orderTrack;
                string orderLocation;

                addOrder = true;

                // Required-field checks run before the period filter, so a row outside the period
                // still throws if a required column is null.
                if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                    id = reader.GetInt32(reader.GetOrdinal("ID"));
                else
                    throw new TimeTable.TimeTableException("ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);
                
                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_HARD")))
                {
                    hardTrnID = reader.GetInt32(reader.GetOrdinal("Train_ID_HARD"));
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_SOFT")))
                    nID = reader.GetString(reader.GetOrdinal("Train_ID_SOFT"));
                else
                    throw new TimeTable.TimeTableException("Train_ID_SOFT cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("Predecessor_ID")))
                    pre_id = reader.GetInt32(reader.GetOrdinal("Predecessor_ID"));
                else
                    throw new TimeTable.TimeTableException("Predecessor_ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);
                
                if (!reader.IsDBNull(reader.GetOrdinal("RenumberID")))
                    renID = reader.GetString(reader.GetOrdinal("RenumberID"));
                else
                    throw new TimeTable.TimeTableException("RenumberID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("OrderTrack")))
                    orderTrack = reader.GetString(reader.GetOrdinal("OrderTrack"));
                else
                    orderTrack = "";

                if (!reader.IsDBNull(reader.GetOrdinal("OrderLocation")))
                    orderLocation = reader.GetString(reader.GetOrdinal("OrderLocation"));
                else
                    throw new TimeTable.TimeTableException("OrderLocation cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                try
                {
                    // A null PeriodStart leaves MinValue, which is no lower bound; a null
                    // PeriodEnd leaves MaxValue, which is no upper bound.
                    DateTime beginTime = DateTime.MinValue;
                    DateTime endTime = DateTime.MaxValue;
                    DateTime daypassTime;

                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                        beginTime = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                        endTime = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                    // end time cannot be correct because this is the time at which the freight is at the yard, not the time it should leave.
                    daypassTime = endTime;

                    // if it is not MaxValue then add a day to make sure the daypass is at least 24 hours
                    if (endTime < DateTime.MaxValue)
                        daypassTime = daypassTime.AddDays(1);

                    // The row is kept only if the simulation start time lies between PeriodStart
                    // and PeriodEnd plus one day. For example, a period ending at 18:00 keeps
                    // start times up to 18:00 on the following day.
                    if ((this.timer.StartTime < beginTime) || (this.timer.StartTime > daypassTime))
                    {
                        addOrder = false;
                    }

                }
                catch (IndexOutOfRangeException)
                {
                    throw new TimeTable.TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTable.TimeTableException.Type.MissingField);
                }

                // The working train ID
                string usableTrnID;
                // A non-negative hard ID that matches a scheduled item takes that item's Train_ID.
                // For example, hard ID 42 found with Train_ID "1234" gives "1234". Otherwise the
                // soft ID from the row is used.
                if (hardTrnID < 0)
                {
                    usableTrnID = nID;
                }
                else
                {
                    TimeTable.TimeTableItem item = this.schedule.FindItem(hardTrnID);
                    
                    if (item == null)
                    {
                        usableTrnID = nID;
                    }
                    else
                    {
                        usableTrnID = item.Train_ID;
                    }

                }

                // The order is built for every row, but only added when it passed the period
                // filter. Note the argument order: train ID before predecessor ID.
                MovementOrders.RenumberOrder renumberOrder = new MovementOrders.RenumberOrder(id, usableTrnID, pre_id, renID, orderTrack, orderLocation,hardTrnID);
                if(addOrder)
                this.MovementOrders.Add(renumberOrder);
            }
        }

        /// <summary>
        /// Reads turnaround rows into TurnaroundOrder objects. Only ID, Train_ID_SOFT and
        /// Predecessor_ID are required here; OrderTrack and OrderLocation default to empty strings
        /// when null.
        /// </summary>
        private void LoadTurnarounds(System.Data.OleDb.OleDbDataReader reader)
        {
            while (reader.Read())
            {
                bool addOrder;
                int id;
                string nID = "";
                int hardTrnID = -1;
                int pre_id;
                string orderTrack = "";
                string orderLocation = "";
                addOrder = true;

                if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                    id = reader.GetInt32(reader.GetOrdinal("ID"));
                else
                {
                    throw new TimeTable.TimeTableException("ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_HARD")))
                {
                    hardTrnID = reader.GetInt32(reader.GetOrdinal("Train_ID_HARD"));
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_SOFT")))
                    nID = reader.GetString(reader.GetOrdinal("Train_ID_SOFT"));
                else
                    throw new TimeTable.TimeTableException("Train_ID_SOFT cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("Predecessor_ID")))
                    pre_id = reader.GetInt32(reader.GetOrdinal("Predecessor_ID"));
                else
                    throw new TimeTable.TimeTableException("Predecessor_ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("OrderTrack")))
                    orderTrack = reader.GetString(reader.GetOrdinal("OrderTrack"));
                
                if (!reader.IsDBNull(reader.GetOrdinal("OrderLocation")))
                    orderLocation = reader.GetString(reader.GetOrdinal("OrderLocation"));

                // The working train ID
                string usableTrnID;
                // Resolves the working train ID the same way as for renumbering, but before the
                // period check, so the schedule is searched even for rows that are later dropped.
                if (hardTrnID < 0)
                {
                    usableTrnID = nID;
                }
                else
                {
                    TimeTable.TimeTableItem item = this.schedule.FindItem(hardTrnID);

                    if (item == null)
                    {
                        usableTrnID = nID;
                    }
                    else
                    {
                        usableTrnID = item.Train_ID;
                    }

                }

                // Same period window as in LoadRenumbering: from PeriodStart up to PeriodEnd plus
                // one day, with null columns giving open bounds.
                try
                {
                    DateTime beginTime = DateTime.MinValue;
                    DateTime endTime = DateTime.MaxValue;
                    DateTime daypassTime;

                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                        beginTime = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                        endTime = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                    // end time cannot be correct because this is the time at which the freight is at the yard, not the time it should leave.
                    daypassTime = endTime;

                    // if it is not MaxValue then add a day to make sure the daypass is at least 24 hours
                    if (endTime < DateTime.MaxValue)
                        daypassTime = daypassTime.AddDays(1);

                    if ((this.timer.StartTime < beginTime) || (this.timer.StartTime > daypassTime))
                    {
                        addOrder = false;
                    }

                }
                catch(IndexOutOfRangeException)
                {
                    throw new TimeTable.TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTable.TimeTableException.Type.MissingField);
                }

                // TurnaroundOrder takes the predecessor ID before the train ID, unlike
                // RenumberOrder and CoupleOrder.
                MovementOrders.TurnaroundOrder turnOrder = new MovementOrders.TurnaroundOrder(id, pre_id, usableTrnID, orderTrack, orderLocation, hardTrnID);
                if (addOrder) this.MovementOrders.Add(turnOrder);
            }
        }

        /// <summary>
        /// Reads coupling rows into CoupleOrder objects. Beyond the common fields, the partner ID,
        /// new ID, direction and both call-in flags are required, while OrderTrack is optional.
        /// </summary>
        private void LoadCoupling(System.Data.OleDb.OleDbDataReader reader)
        {
            while (reader.Read())
            {
                bool addOrder;
                int id;
                string nID = "";
                int hardTrnID = -1;
                int pre_id;
                string couplePartner;
                string coupleRenumbering;
                Vehicles.Direction coupleDirection;
                bool callIn_delay;
                bool callIn_departure;
                string orderLocation = "";
                string orderTrack = "";

                addOrder = true;

                if (!reader.IsDBNull(reader.GetOrdinal("ID")))
                    id = reader.GetInt32(reader.GetOrdinal("ID"));
                else
                {
                    throw new TimeTable.TimeTableException("ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_HARD")))
                {
                    hardTrnID = reader.GetInt32(reader.GetOrdinal("Train_ID_HARD"));
                }

                if (!reader.IsDBNull(reader.GetOrdinal("Train_ID_SOFT")))
                    nID = reader.GetString(reader.GetOrdinal("Train_ID_SOFT"));
                else
                    throw new TimeTable.TimeTableException("Train_ID_SOFT cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("OrderLocation")))
                    orderLocation = reader.GetString(reader.GetOrdinal("OrderLocation"));
                else
                    throw new TimeTable.TimeTableException("OrderLocation cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("OrderTrack")))
                    orderTrack = reader.GetString(reader.GetOrdinal("OrderTrack"));

                if (!reader.IsDBNull(reader.GetOrdinal("Predecessor_ID")))
                    pre_id = reader.GetInt32(reader.GetOrdinal("Predecessor_ID"));
                else
                    throw new TimeTable.TimeTableException("Predecessor_ID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("CoupleID_Partner")))
                    couplePartner = reader.GetString(reader.GetOrdinal("CoupleID_Partner"));
                else
                    throw new TimeTable.TimeTableException("CoupleID_Partner cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("CoupleNewID")))
                    coupleRenumbering = reader.GetString(reader.GetOrdinal("CoupleNewID"));
                else
                    throw new TimeTable.TimeTableException("CoupleNewID cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                // A direction value of 0 maps to Left; any other non-null value, not just 1, maps
                // to Right.
                if (!reader.IsDBNull(reader.GetOrdinal("CoupleDirection")))
                    if (reader.GetInt32(reader.GetOrdinal("CoupleDirection")) == 0)
                        coupleDirection = Vehicles.Direction.Left;
                    else
                        coupleDirection = Vehicles.Direction.Right;
                else
                    throw new TimeTable.TimeTableException("CoupleDirection cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                // GetBoolean requires the column to hold a boolean type; a numeric column throws
                // InvalidCastException here.
                if (!reader.IsDBNull(reader.GetOrdinal("CoupleCallInForDelay")))
                    callIn_delay = reader.GetBoolean(reader.GetOrdinal("CoupleCallInForDelay"));
                else
                    throw new TimeTable.TimeTableException("CoupleCallInForDelay cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                if (!reader.IsDBNull(reader.GetOrdinal("CoupleCallInForDeparture")))
                    callIn_departure = reader.GetBoolean(reader.GetOrdinal("CoupleCallInForDeparture"));
                else
                    throw new TimeTable.TimeTableException("CoupleCallInForDeparture cannot be null in table 'MovementOrders'.", TimeTable.TimeTableException.Type.MissingData);

                // The working train ID
                string usableTrnID;
                // Same hard-or-soft train ID resolution as the other loaders, falling back to the
                // soft ID when the hard ID is negative or unscheduled.
                if (hardTrnID < 0)
                {
                    usableTrnID = nID;
                }
                else
                {
                    TimeTable.TimeTableItem item = this.schedule.FindItem(hardTrnID);

                    if (item == null)
                    {
                        usableTrnID = nID;
                    }
                    else
                    {
                        usableTrnID = item.Train_ID;
                    }

                }

                // The same period window filters coupling rows: the start time must fall between
                // PeriodStart and PeriodEnd plus one day.
                try
                {
                    DateTime beginTime = DateTime.MinValue;
                    DateTime endTime = DateTime.MaxValue;
                    DateTime daypassTime;

                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodStart")))
                        beginTime = reader.GetDateTime(reader.GetOrdinal("PeriodStart"));
                    if (!reader.IsDBNull(reader.GetOrdinal("PeriodEnd")))
                        endTime = reader.GetDateTime(reader.GetOrdinal("PeriodEnd"));
                    // end time cannot be correct because this is the time at which the freight is at the yard, not the time it should leave.
                    daypassTime = endTime;

                    // if it is not MaxValue then add a day to make sure the daypass is at least 24 hours
                    if (endTime < DateTime.MaxValue)
                        daypassTime = daypassTime.AddDays(1);

                    if ((this.timer.StartTime < beginTime) || (this.timer.StartTime > daypassTime))
                    {
                        addOrder = false;
                    }
                }
                catch(IndexOutOfRangeException)
                {
                    throw new TimeTable.TimeTableException("Field 'PeriodStart' or 'PeriodEnd' not found in table 'MovementOrders'", TimeTable.TimeTableException.Type.MissingField);
                }

                // CoupleOrder takes location before track, and the departure flag before the delay
                // flag, which is the reverse of the order in which they were read.
                MovementOrders.CoupleOrder coupleOrder = new MovementOrders.CoupleOrder(id, usableTrnID, pre_id, orderLocation, orderTrack, couplePartner, coupleRenumbering, coupleDirection, callIn_departure, callIn_delay, hardTrnID);
                if (addOrder) this.MovementOrders.Add(coupleOrder);
            }

        }
        #endregion
    }
}
