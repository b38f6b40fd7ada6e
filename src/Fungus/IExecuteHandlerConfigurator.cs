namespace Fungus
{
    /// <summary>
    /// Fluent Configuration Interface for the ExecuteHandler
    /// </summary>
    public interface IExecuteHandlerConfigurator
    {
        /// <summary>
        /// After this many frame ticks have passed, UpdateAction will first be called
        /// </summary>
        int UpdateExecuteStartOnFrame { set; }

        /// <summary>
        /// After the first call to UpdateAction, this many frame ticks must pass before UpdateAction is called again
        /// </summary>
        int UpdateExecuteRepeatFrequency { set; }

        /// <summary>
        /// After the first call to UpdateAction, UpdateAction will repeat forever
        /// </summary>
        bool UpdateExecuteRepeat { set; }

        /// <summary>
        /// After this many seconds have passed, UpdateAction will first be called
        /// </summary>
        float TimeExecuteStartAfter { set; }

        /// <summary>
        /// After the first call to UpdateAction, this many seconds must pass before UpdateAction is called again
        /// </summary>
        float TimeExecuteRepeatFrequency { set; }

        /// <summary>
        /// After the first call to UpdateAction, UpdateAction will repeat forever
        /// </summary>
        bool TimeExecuteRepeat { set; }

        /// <summary>
        /// Get the Component for this ExecuteHandler
        /// </summary>
        ExecuteHandler Component { get; }

    }
}
