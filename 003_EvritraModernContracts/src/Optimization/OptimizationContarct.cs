/*
 * Names the optimizer switch, stored as OptimizerStatus in the same Setting key the network-boost
 * and macro-key switches use, with lower-case on/off values, plus field names such as MemoryUsed
 * and GameProcessId.
 */
namespace Evritra.Modern.Contracts.Optimization
{
	#region OptimizationRegString

	public static class OptimizationRegString
	{
		#region 加速优化注册表
		public const string OptimizationSettingReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting";
		public const string OptimizerStatusReg = @"OptimizerStatus";
		public const string OptimizerStatusOpen = @"on";
		public const string OptimizerStatusClose = @"off";
		#endregion
	}

    public static class OptimizationString
    {
        /// <summary>
        /// ProcessDescription and IconName repeat NetworkBoostString's text, so both classes yield
        /// the same strings.
        /// </summary>
        public const string ProcessDescription = @"ProcessDescription";
        public const string MemoryUsed = @"MemoryUsed";
        public const string IconName = @"IconName";
        public const string Path = @"Path";	 
        public const string ReleaseTimes = @"ReleaseTimes";
        public const string GameProcessId = @"GameProcessId";
    }
	#endregion
}
