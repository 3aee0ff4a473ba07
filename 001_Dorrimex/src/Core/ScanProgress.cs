/*
 * Passes scan and stage progress reports on to callbacks supplied by the creator. These cover disk
 * start and completion, stage changes, percentages and free-text messages. Every callback is
 * optional, and a report whose callback is null is dropped without error. Each handler is copied
 * into a local before the null check, so the test and the call use the same delegate.
 */
using System;

namespace Dorrimex.Core
{
  internal class ScanProgress : IScanProgress, IStageProgress
  {
    private readonly Action<string> _diskStartedHandler;
    private readonly Action<string> _diskCompletedHandler;
    private readonly Action<(string StageName, bool IsIntermediate, string ExecutorName)> _stageHandler;
    private readonly Action<int> _percentHandler;
    private readonly Action<string> _messageHandler;

    public ScanProgress(Action<string> diskStartedHandler, Action<string> diskCompletedHandler, Action<(string StageName, bool IsIntermediate, string ExecutorName)> stageHandler, Action<int> percentHandler, Action<string> messageHandler)
    {
      this._diskStartedHandler = diskStartedHandler;
      this._diskCompletedHandler = diskCompletedHandler;
      this._stageHandler = stageHandler;
      this._percentHandler = percentHandler;
      this._messageHandler = messageHandler;
    }

    public void ReportStage(string stageName, bool isIntermediate, string executorName = null)
    {
      // The three stage arguments travel as one named tuple. A single callback therefore receives
      // the stage name, the intermediate flag and the executor name, which may be null.
      this._stageHandler?.Invoke((stageName, isIntermediate, executorName));
    }

    public void ReportPercent(int percent)
    {
      Action<int> percentHandler = this._percentHandler;
      if (percentHandler == null)
        return;
      percentHandler(percent);
    }

    public void ReportMessage(string message)
    {
      Action<string> messageHandler = this._messageHandler;
      if (messageHandler == null)
        return;
      messageHandler(message);
    }

    public void ReportDiskStarted(string diskLetter)
    {
      Action<string> diskStartedHandler = this._diskStartedHandler;
      if (diskStartedHandler == null)
        return;
      diskStartedHandler(diskLetter);
    }

    public void ReportDiskCompleted(string diskLetter)
    {
      Action<string> diskCompletedHandler = this._diskCompletedHandler;
      if (diskCompletedHandler == null)
        return;
      diskCompletedHandler(diskLetter);
    }
  }
}
