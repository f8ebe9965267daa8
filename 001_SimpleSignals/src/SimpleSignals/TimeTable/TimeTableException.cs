using System;

namespace SimpleSignals.TimeTable
{
	/// <summary>
	/// An exception raised while reading a timetable
	/// </summary>
	public class TimeTableException : ApplicationException
	{
    /// <summary>
    /// Defaults to MissingTable, the first enum value, when the parameterless constructor is used.
    /// </summary>
    private Type exceptionType;
    /// <summary>
    /// The type of exception
    /// </summary>
    public enum Type
    {
      /// <summary>
      /// A specified table was missing from the timetable that was read in
      /// </summary>
      MissingTable,
      /// <summary>
      /// There were no rows of data in the specified timetable import table
      /// </summary>
      MissingData,
      /// <summary>
      /// An expected field (i.e. column) was not present in a specified table
      /// </summary>
      MissingField,
      /// <summary>
      /// The data in one of the required fields was of a type other than that expected
      /// </summary>
      IncorrectFieldType,
      /// <summary>
      /// The data in one of the required cells were not of the expected type, or not supported
      /// </summary>
      IncorrectData,
      /// <summary>
      /// There was a problem with a field name in the metatable (table providing mapping from SSS fields to fields in the timetable import spreadsheet)
      /// </summary>
      MetaTableError,
      /// <summary>
      /// Any other exception not covered by the above types
      /// </summary>
      Unknown
    }
    /// <summary>
    /// Instantiate a new object of this type
    /// </summary>
		public TimeTableException()
		{
		}

    /// <summary>
    /// Return the type of an exception that has been caught
    /// </summary>
    public Type ExceptionType
    {
      get { return exceptionType;}
    }
    /// <summary>
    /// Instantiate a new object of this type
    /// </summary>
    /// <param name="message">Friendly message describing the message</param>
    /// <param name="exceptionType">The type of the exception</param>
    public TimeTableException(string message, Type exceptionType) : base(message)
    {
      // The message goes to ApplicationException; only the category is kept here.
      this.exceptionType = exceptionType;
    }
  }
}
