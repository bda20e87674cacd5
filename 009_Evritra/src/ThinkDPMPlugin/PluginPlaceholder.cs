/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace ThinkDPMPlugin
{
	public class PluginPlaceholder
	{
		public PluginPlaceholder()
		{
		}

	}
}
