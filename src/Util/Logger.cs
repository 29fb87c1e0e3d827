/*
 * Wraps a log4net logger, fetched by name in the constructor, behind level-specific write methods;
 * each checks whether its level is enabled before passing the message or format string on, so
 * disabled levels cost no formatting. The two static InitLogging methods configure log4net for the
 * process, sending every level to either a file or the console with the same line layout.
 */
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;

namespace NIPO.Util {
  public class Logger {
    private readonly ILog _log;

    /// <summary>
    /// Initializes Logging in the NIPO Namespace
    /// </summary>
    /// <param name="path">Path to a file to which we should write the log</param>
    public static void InitLogging(FileInfo path) {
      FileAppender fileAppender = new FileAppender();
      // Each line shows the level, the logger name, the time of day to milliseconds and the
      // message.
      fileAppender.Layout = new PatternLayout("%level - %logger - %date{HH:mm:ss,fff}: %m %newline");
      fileAppender.File = path.FullName;
      fileAppender.Threshold = Level.All;
      // The file path and layout only take effect once ActivateOptions runs, so it must come
      // before the appender is handed to the configurator.
      fileAppender.ActivateOptions();
      BasicConfigurator.Configure(fileAppender);
    }

    /// <summary>
    /// Initializes Logging in the NIPO Namespace
    /// </summary>
    public static void InitLogging() {
      ConsoleAppender consoleAppender = new ConsoleAppender();
      consoleAppender.Layout = new PatternLayout("%level - %logger - %date{HH:mm:ss,fff}: %m %newline");
      consoleAppender.Threshold = Level.All;
      BasicConfigurator.Configure(consoleAppender);
    }

    /// <summary>
    /// Callers such as Service pass a type's full name, so log lines carry it as the logger name.
    /// </summary>
    internal Logger(string name) {
      _log = LogManager.GetLogger(name);
    }


    public void WriteDebug(object message) {
      if (_log.IsDebugEnabled) {
        _log.Debug(message);
      }
    }

    public void WriteDebugFormat(string format, params object[] parameters) {
      if (_log.IsDebugEnabled) {
        _log.DebugFormat(format, parameters);
      }
    }


    public void WriteInfo(object message) {
      if (_log.IsInfoEnabled) {
        _log.Info(message);
      }
    }

    public void WriteInfoFormat(string format, params object[] parameters) {
      if (_log.IsInfoEnabled) {
        _log.InfoFormat(format, parameters);
      }
    }


    public void WriteWarning(object message) {
      if (_log.IsWarnEnabled) {
        _log.Warn(message);
      }
    }

    public void WriteWarningFormat(string format, params object[] parameters) {
      if (_log.IsWarnEnabled) {
        _log.WarnFormat(format, parameters);
      }
    }


    public void WriteError(object message) {
      if (_log.IsErrorEnabled) {
        _log.Error(message);
      }
    }

    /// <summary>
    /// Service uses this when a supplied pattern fails to parse as a regular expression.
    /// </summary>
    public void WriteErrorFormat(string format, params object[] parameters) {
      if (_log.IsErrorEnabled) {
        _log.ErrorFormat(format, parameters);
      }
    }


    public void WriteFatal(object message) {
      if (_log.IsFatalEnabled) {
        _log.Fatal(message);
      }
    }

    public void WriteFatalFormat(string format, params object[] parameters) {
      if (_log.IsFatalEnabled) {
        _log.FatalFormat(format, parameters);
      }
    }
  }
}
