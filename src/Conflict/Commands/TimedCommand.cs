namespace NowhereProphet.Conflict.Commands {
  /// <summary>
  /// Commands that can make the handler wait on an FX object.
  /// </summary>
  public abstract class TimedCommand : Command {
    protected TimedCommand() : base() { }

    // For objects with a fx communicator, simply pass the object to attach to it
    protected void AttachToFX(UnityEngine.GameObject gameObject) {
      // Objects without an FXCommunicator do not make the command wait.
      FXCommunicator communicator = gameObject.GetComponent<FXCommunicator>();
      if (communicator != null) AttachToFX(communicator);
    }

    // Sets up all callbacks and waits for the command till we get a done callback
    // The resolved callback is optional and used if some effect (like damage) should be triggered
    //  before the command is considered "done".
    protected void AttachToFX(FXCommunicator communicator) {
      waitForCommandEnd = true;
      // This replaces any callbacks already on the communicator, so a reused view object reports
      // to the latest command only.
      communicator.InitCallbacks(OnResolveFX, OnDoneFX);
    }

    protected virtual void OnResolveFX() { }

    private void OnDoneFX() {
      waitForCommandEnd = false;
    }
  }
}
