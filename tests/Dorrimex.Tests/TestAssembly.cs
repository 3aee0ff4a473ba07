using Xunit;

// Several tests point the process's app data folders (XDG variables) and the reporting address at
// temp places while they run, and Global reads those folders once: the classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
