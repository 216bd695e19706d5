/// <summary>
/// A switch shared between a running flow and the code that started it: turning _enabled off
/// tells the flow to finish early (SpewManager stops spewing further stars).
/// </summary>
public class FlowControl
{
	public bool _enabled = true;
}
