 /// <summary>
 /// Declares a single callback through which implementers receive eEvent values.
 /// </summary>
 public interface IEventListener
{
	void OnEvent(eEvent e);
}
