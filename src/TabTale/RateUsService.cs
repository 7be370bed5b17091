namespace TabTale
{
	public interface IRateUsService
	{
	}

	public class RateUsService : IRateUsService
	{
		// True once the player chose never to be asked again.
		public bool NeverShow { get; set; }
	}
}
