/*
 * Wraps one DateTime in an object so it can be serialized.
 */
using System;

public class DateTimeHolder
{
  public DateTime date;

  public DateTimeHolder()
  {

  }
  public DateTimeHolder(DateTime input)
  {
    date = input;
  }
}
