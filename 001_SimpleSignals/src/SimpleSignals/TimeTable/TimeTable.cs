using System;
using System.Collections.Generic;
using Common.Helpers;

namespace SimpleSignals.TimeTable
{
    /// <summary>
    /// List to store special dates like bank holidays etc
    /// </summary>
    public class SpecialDates: Dictionary<DateTime,SpecialDate>
    {

        public SpecialDates() { }

        /// <summary>
        /// Adds a special date to the dictionary
        /// </summary>
        /// <remarks>
        /// Will also call DateHelper.AddSpecialDate
        /// </remarks>
        public void Add(DateTime dateTime,SpecialDate specialdate)
        {
            // base.Add throws on a duplicate date, so the helper is never told about a date that
            // was rejected; keep this order so the two stay in step.
            base.Add(dateTime, specialdate);
            DateHelper.AddSpecialDate(dateTime ,specialdate.day);
        }

    }

    /// <summary>
    /// Structure to contain date info for special dates like bank holidays etc
    /// </summary>
    public struct SpecialDate
    {
        /// <summary>
        /// the actual day the description applys too
        /// </summary>
        public DateTime actualDate;
        /// <summary>
        /// a description
        /// </summary>
        public string description;
        /// <summary>
        /// the day this 'actual' date is associated with
        /// </summary>
        public DateHelper.Day day;


        /// <summary>
        /// Gives only the description, so a list or combo box bound to these dates shows the text
        /// rather than the struct's type name.
        /// </summary>
        public override string ToString()
        {
            return this.description;
        }
    }
}
