/*
 * Stores flank protections keyed by the track that triggers them and answers lookups over them.
 * Three Load overloads read the same XML layout. One reads a string and adds each trigger as a new
 * entry, and one reads a file and skips hashes already stored. The third is static and merges a
 * file into any dictionary the caller supplies. All, Filter and WithString work on Flank.ToString
 * text, FlanksOfTrack returns the stored list, and WithHash uses an index built on its first call.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using SimpleSignals.Simulation;

namespace SimpleSignals.Interlocking
{
    public class FlankList
    {
        #region Fields
        private Sim simulation;
        /// <summary>
        /// Each trigger track maps to its own list; FlanksOfTrack hands out that list itself, so
        /// changes by a caller show up here.
        /// </summary>
        private Dictionary<Track, List<Flank>> flanks; // Flank protections referenced by trigger track.

        /// <summary>
        /// Hash index built lazily by WithHash; it stays null until then.
        /// </summary>
        private Dictionary<string, Flank> indexed; // Rapid look-up dictionary
        #endregion

        #region Constructor
        public FlankList(Sim simulation)
        {
            this.simulation = simulation;
            flanks = new Dictionary<Track, List<Flank>>();
        }
        ~FlankList()
        {
            simulation = null;
            foreach (KeyValuePair<Track, List<Flank>> item in flanks)
            {
                item.Value.Clear();
            }
            flanks.Clear();
            flanks = null;
            if (indexed != null)
            {
                indexed.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Gets an array of all the Flank names.
        /// </summary>
        public string[] All 
        {
            get
            {
                // Order follows the dictionary's enumeration, with flanks grouped by trigger
                // track; each entry is the same text WithString matches.
                List<string> all = new List<string>();

                foreach (KeyValuePair<Track, List<Flank>> item in flanks)
                {
                    foreach(Flank f in item.Value)
                    {
                        all.Add(f.ToString());
                    }
                }
                return all.ToArray();
            }
        }

        /// <summary>
        /// Filters the flanklist by Track.
        /// </summary>
        /// <param name="tk"></param>
        /// <returns></returns>
        public string[] Filter(Track tk)
        {
            List<string> filtered = new List<string>();
            // A null or unknown track gives an empty array rather than null.
            if ((tk != null) && (flanks.ContainsKey(tk)))
            {
                foreach (Flank f in flanks[tk])
                {
                    filtered.Add(f.ToString());
                }
            }
            return filtered.ToArray();
        }

        /// <summary>
        /// Simple load from a file string.
        /// </summary>
        /// <param name="flankList"></param>
        public void Load(string flankList)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities referenced
            // in the text.
            doc.XmlResolver = null;
            doc.LoadXml(flankList);

            // Expected shape: Trigger elements with a Name attribute naming the track. Each holds
            // flank elements with a hash attribute, and each flank holds switch elements with id,
            // Wish and LiberalWish attributes and the switch state as integer inner text.
            XmlNodeList nl = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode n in nl)
            {
                Track target = this.simulation.TrackByDescription(n.Attributes["Name"].Value);
                List<Flank> list = new List<Flank>();

                // Work through the flank protections.
                foreach (XmlNode flankNode in n.ChildNodes)
                {
                    Flank flank = new Flank();
                    flank.Hash = flankNode.Attributes["hash"].Value;
                    flank.Trigger = target;
                    foreach (XmlNode trackNode in flankNode.ChildNodes)
                    {
                        // The inner text is converted to an int and cast to Switch.State. Wish and
                        // LiberalWish must be text that Convert.ToBoolean accepts, such as True or
                        // false.
                        flank.AddSwitch(this.simulation.SwitchByNumber(Convert.ToInt32(trackNode.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(trackNode.InnerText), Convert.ToBoolean(trackNode.Attributes["Wish"].Value), Convert.ToBoolean(trackNode.Attributes["LiberalWish"].Value));
                    }
                    list.Add(flank);
                }
                // Dictionary.Add throws ArgumentException when a track already has an entry,
                // whether from an earlier Trigger element or an earlier load; this overload never
                // merges.
                flanks.Add(target, list);
            }
        }

        private static bool Duplicate(Dictionary<Track, List<Flank>> flankData, Track tk, string hash)
        {
            // True if any flank already stored under tk carries the hash. It stops at the first
            // match and gives false when tk has no entry.
            bool isDub = false;
            if (flankData.ContainsKey(tk))
            {
                foreach (Flank f in flankData[tk])
                {
                    isDub = (f.Hash == hash);
                    if (isDub)
                        break;
                }
            }
            return isDub;
        }

        public List<Flank> FlanksOfTrack(Track tk)
        {
            // Gives null, not an empty list, for a track with no flanks.
            if (flanks.ContainsKey(tk)==false)
                return null;

            return flanks[tk];
        }

        public static int Load(string fileName, Dictionary<Track, List<Flank>> flankData, Sim simul)
        {
            int countDuplicates=0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);

            XmlNodeList nl = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode n in nl)
            {
                Track target = simul.TrackByDescription(n.Attributes["Name"].Value);
                List<Flank> list = new List<Flank>();
                // Flanks for a trigger the dictionary already holds are appended to its existing
                // list in place. That is why the list is only added below when the key is new;
                // this overload does no hash check.
                if (flankData.ContainsKey(target))
                {
                    list = flankData[target];
                }
                else
                {
                    list = new List<Flank>();
                }

				// Work through the flank protections.
                foreach (XmlNode flankNode in n.ChildNodes)
                {
                        Flank flank = new Flank();
                        flank.Trigger = target;
                        flank.Hash = flankNode.Attributes["hash"].Value;
                        foreach (XmlNode trackNode in flankNode.ChildNodes)
                        {
                            flank.AddSwitch(simul.SwitchByNumber(Convert.ToInt32(trackNode.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(trackNode.InnerText), Convert.ToBoolean(trackNode.Attributes["Wish"].Value), Convert.ToBoolean(trackNode.Attributes["LiberalWish"].Value));
                        }
                        list.Add(flank);
                }
                if (flankData.ContainsKey(target))
                    continue;
                flankData.Add(target, list);
            }
            return countDuplicates;
        }

        public int Load(string fileName, Sim simul)
        {
            int countDuplicates = 0;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);

            XmlNodeList nl = doc.GetElementsByTagName("Trigger");
            foreach (XmlNode n in nl)
            {
                Track target = simul.TrackByDescription(n.Attributes["Name"].Value);
                List<Flank> list = new List<Flank>();
                if (flanks.ContainsKey(target))
                {
                    list = flanks[target];
                }
                else
                {
                    list = new List<Flank>();
                }

                // Work through the flank protections.
                foreach (XmlNode flankNode in n.ChildNodes)
                {
                    // Skips and counts a flank whose hash is already stored under this trigger, so
                    // loading the same file twice adds nothing. Example: a trigger with three
                    // flanks, one hash already present, gains two flanks and adds one to the
                    // returned count.
                    if (Duplicate(flanks, target, flankNode.Attributes["hash"].Value) == false)
                    {
                            Flank flank = new Flank();
                            flank.Hash = flankNode.Attributes["hash"].Value;
                            flank.Trigger = target;
                            foreach (XmlNode trackNode in flankNode.ChildNodes)
                            {
                                flank.AddSwitch(simul.SwitchByNumber(Convert.ToInt32(trackNode.Attributes["id"].Value)), (Switch.State)Convert.ToInt32(trackNode.InnerText), Convert.ToBoolean(trackNode.Attributes["Wish"].Value), Convert.ToBoolean(trackNode.Attributes["LiberalWish"].Value));
                            }
                            list.Add(flank);
                    }
                    else
                    {
                        countDuplicates++;
                    }
                }
                // An existing target's list was changed in place above, so only new targets need
                // adding.
                if (flanks.ContainsKey(target))
                    continue;
                flanks.Add(target, list);
            }
            return countDuplicates;
        }

        public Flank WithString(string s)
        {
            Flank found = null;
            foreach (KeyValuePair<Track, List<Flank>> item in flanks)
            {
                foreach (Flank f in item.Value)
                {
                    // Linear scan over the ToString text; the first match ends both loops, and
                    // null is returned when nothing matches.
                    if (s == f.ToString())
                    {
                        found = f;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Direct access by hash.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        public Flank WithHash(string hash)
        {
            // Built from the flanks present at the first call and reused afterwards, so flanks
            // loaded later are not found here. When two flanks share a hash, the first one
            // enumerated is kept.
            if (indexed == null)
            {
                indexed = new Dictionary<string, Flank>();
                foreach (KeyValuePair<Track, List<Flank>> item in flanks)
                {
                    foreach (Flank fl in item.Value)
                    {
                        if (!indexed.ContainsKey(fl.Hash))
                        {
                            indexed.Add(fl.Hash, fl);
                        }
                    }
                }
            }
            if (indexed.ContainsKey(hash))
                return indexed[hash];

            return null;
        }
    }
}
