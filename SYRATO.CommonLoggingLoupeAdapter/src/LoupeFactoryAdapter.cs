using System;
using System.Collections.Specialized;
using Common.Logging;
using Common.Logging.Configuration;
using Gibraltar.Agent;

using NameValueCollection = Common.Logging.Configuration.NameValueCollection;

namespace SYRATO.CommonLoggingLoupeAdapter
{
    /// <summary>
    /// Gibraltar logging adapter ported to the Common.Logging framework.<br/>
    /// Configuration parameters:<br/>
    /// <ul>
    ///    <li>level(default:OFF) - All log message with a level that is numerically lower than this value are omitted from the output.</li>
    ///    <li>skipFrames(default:2) - Number of frames to move upward to extract class/method details.</li>
    ///    <li>product - The product name reported by the agent.</li>
    ///    <li>application - The application name reported by the agent.</li>
    /// </ul>
    /// For more details on the options, please see the documentation for Gibraltar.Agent.Log.Write.
    /// </summary>
    public class LoupeFactoryAdapter : ILoggerFactoryAdapter
    {
        private const string LevelParam = "level";
        private const string SkipFramesParam = "skipFrames";
        private const string ProductParam = "product";
        private const string ApplicationParam = "application";
        private const int DefaultSkipFrames = 2;

        private readonly System.Collections.Generic.Dictionary<string, LoupeLogger> _cachedLoggers;
        private LogLevel _currentLevel;
        private string _productName;
        private string _applicationName;
        /// <summary>
        /// Special constructor used by Common.Logging with the default set of properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public LoupeFactoryAdapter(NameValueCollection properties)
            : this()
        {
            // This join maintains compatibility with the original LoupeLogger config.
            InternalInitialize(properties[LevelParam], properties[SkipFramesParam], properties[ProductParam], properties[ApplicationParam]);
        }

        /// <summary>
        /// Special constructor used by Common.Logging with the default set of properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public LoupeFactoryAdapter(System.Collections.Specialized.NameValueCollection properties)
            : this()
        {
            // This join maintains compatibility with the original LoupeLogger config.
            InternalInitialize(properties[LevelParam], properties[SkipFramesParam], properties[ProductParam], properties[ApplicationParam]);
        }

        /// <summary>
        /// Normal constructor.
        /// </summary>
        public LoupeFactoryAdapter()
        {
            // Keys are the exact logger names, compared case-sensitively, so "Foo" and "foo" get
            // separate loggers. Access is guarded by locking this dictionary.
            _cachedLoggers = new System.Collections.Generic.Dictionary<string, LoupeLogger>();
            SkipFrames = DefaultSkipFrames;
        }

        private void InternalInitialize(string logLevel, string skipFrames, string productName, string applicationName)
        {
            LogLevel toBeSet;
            // A missing, misspelled or null level falls back to Off, so nothing is written until a
            // valid name such as "Debug" is configured. Matching ignores case.
            CurrentLevel = ParsableEnum<LogLevel>.TryParse(logLevel, out toBeSet) ? toBeSet : LogLevel.Off;

            int skip;
            // A non-numeric or missing value keeps the default of 2. Negative or zero values are
            // passed on to the agent unchanged.
            SkipFrames = int.TryParse(skipFrames, out skip) ? skip : DefaultSkipFrames;

            _productName = productName;
            _applicationName = applicationName;

            // The names are applied only when the agent raises Initializing. If the agent has
            // already started, the handler never runs and the names are not applied. Each parsed
            // configuration adds one more subscription.
            Gibraltar.Agent.Log.Initializing += Log_Initializing;
        }

        void Log_Initializing(object sender, LogInitializingEventArgs e)
        {
            // Blank or whitespace-only names leave the agent's own default in place.
            if (!string.IsNullOrWhiteSpace(_productName))
            {
                // The default ProductName is the version of Gibraltar Agent in use.  Setting this to your own
                // product name will help distinguish reports when sent to the Analyst.
                e.Configuration.Publisher.ProductName = _productName;
            }

            if (!string.IsNullOrWhiteSpace(_applicationName))
            {
                // The default ApplicationName is your executable file name.  Setting this to a different name will also help
                // distingush reports sent to the Analyst.
                e.Configuration.Publisher.ApplicationName = _applicationName;
            }
        }

        public LogLevel CurrentLevel
        {
            get { return _currentLevel; }
            set
            {
                // Returning early on an unchanged value skips taking the lock and walking every
                // cached logger.
                if (_currentLevel == value)
                    return;

                _currentLevel = value;
          
                // Existing loggers take a copy of the level, so a change has to be pushed to each
                // one. Loggers created later read CurrentLevel in GetLogger.
                lock(_cachedLoggers)
                {
                    foreach(var logger in _cachedLoggers.Values)
                    {
                        logger.CurrentLevel = _currentLevel;
                    }
                }
            }
        }

        /// <summary>
        /// Number of frames to move upward to extract class/method details. Defaults to 2; If you've wrapped your
        /// usage of common logging, you must update to the number of wrappers between your code and Common Logging.
        /// </summary>
        /// <value>The skip frames.</value>
        public int SkipFrames { get; set; }

        /// <summary>
        /// Gets a LoupeLogger instance by name. If one does not exist, it is created automatically with the default values.
        /// </summary>
        public ILog GetLogger(string name)
        {
            LoupeLogger logger = null;

            // An empty name is rejected here before the lock is taken. LoupeLogger's constructor
            // would reject it too.
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Name cannot be null or empty.");

            lock(_cachedLoggers)
            {
                // SkipFrames is copied only when a logger is first created, so changing SkipFrames
                // later does not affect loggers already cached.
                if (!_cachedLoggers.TryGetValue(name, out logger))
                {
                    logger = new LoupeLogger(name, CurrentLevel);
                    logger.SkipFrames = SkipFrames;
                    _cachedLoggers.Add(name, logger);
                }
            }

            return logger;
        }

        /// <summary>
        /// Gets a LoupeLogger instance by type. If one does not exist, it is created automatically with the default values.
        /// </summary>
        public ILog GetLogger(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // Loggers requested by type share a cache entry with loggers requested by the same
            // full name as a string.
            return GetLogger(type.FullName);
        }
    }
}
