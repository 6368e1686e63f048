// Stand-in for the maker's absent logging assembly (namespace Bralavia.Logger): one line per call
// on standard error; it never throws.
using System;

namespace Bralavia.Logger
{
  /// <summary>The logger handed to the application controllers.</summary>
  public interface ILogger
  {
  }

  public static class Log
  {
    private class NamedLogger : ILogger
    {
      internal string m_name;
    }

    public static ILogger GetLogger()
    {
      return GetLogger("Default");
    }

    public static ILogger GetLogger(string Name)
    {
      return new NamedLogger { m_name = Name };
    }

    public static void Message(string Message)
    {
      Write("MSG", Message);
    }

    public static void Error(string Message)
    {
      Write("ERR", Message);
    }

    public static void Exception(Exception Ex)
    {
      Write("EXC", Ex == null ? "" : Ex.GetType().Name + ": " + Ex.Message);
    }

    private static void Write(string Kind, string Text)
    {
      try
      {
        Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + Kind + " " + Text);
      }
      catch
      {
      }
    }
  }
}
