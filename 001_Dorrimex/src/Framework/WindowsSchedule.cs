/*
 * Manages one Windows Task Scheduler task, identified by its name and by the program path and
 * arguments it should run, using the TaskScheduler managed wrapper. CheckExistence and TryRun
 * accept a registered task only if its single action runs exactly that program with those
 * arguments. Create registers a new definition, and Delete removes a task by name alone. Each call
 * opens and disposes its own TaskService connection. All methods log failures; only Delete
 * rethrows them, while the others return false or return quietly.
 */
using System;
using System.Linq;
using Dorrimex.Framework.Logging;
using Caliburn.Micro;
using Microsoft.Win32.TaskScheduler;
using ITask = Microsoft.Win32.TaskScheduler.Task;

namespace Dorrimex.Framework
{
    public class WindowsSchedule
    {
        private readonly ILogger _logger;

        public WindowsSchedule(string scheduleName, string programPath, string arguments = null)
        {
            _logger = IoC.Get<ILogger>();

            Name = scheduleName;
            ProgramPath = programPath;
            Arguments = arguments;
        }

        public string Name { get; }

        public string ProgramPath { get; }

        public string Arguments { get; }
        
        /// <summary>
        /// Author and Description are read only by Create, so set them before calling it.
        /// </summary>
        public string Author { get; set; }

        public string Description { get; set; }

        public bool CheckExistence()
        {
            try
            {
                var task = GetTask(Name, ProgramPath, Arguments);
                var checkResult = task != null;
                
                return checkResult;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Unable to check existence {Name} task.");
                return false;
            }
        }

        public void Create()
        {
            try
            {
                _logger.Info("Create a windows schedule.");
                CreateTask(Name, ProgramPath, Arguments, Author, Description);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Unable to create {Name} task.");
            }
        }

        public bool TryRun(params string[] args)
        {
            try
            {
                // If no matching task exists, GetTask returns null and Run throws. The catch turns
                // a missing or mismatched task into false.
                var task = GetTask(Name, ProgramPath, Arguments);
                task.Run(args);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Unable to run {Name} task.");
                return false;
            }
        }

        public void Delete()
        {
            try
            {
                // Deletion goes by name only, so a task with this name is removed even if its
                // action points at a different program.
                using (var ts = new TaskService())
                    ts.RootFolder.DeleteTask(Name, true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Unable to delete {Name} task.");
                throw;
            }
        }

        private static ITask GetTask(string scheduleName, string programPath, string arguments = null)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(scheduleName);
                if (task == null)
                    return null;
                
                // SingleOrDefault throws when the task has more than one action, and the callers'
                // catch blocks turn that into false. With no actions, or an action that isn't an
                // ExecAction, the cast gives null and the task is ignored.
                var execAction = task.Definition.Actions.SingleOrDefault() as ExecAction;
                // The path is compared case-insensitively, but the arguments are compared with ==,
                // so they must match exactly and a null string differs from an empty one.
                if (execAction != null && String.Equals(execAction.Path, programPath, StringComparison.OrdinalIgnoreCase) && execAction.Arguments == arguments)
                    return task;

                return null;
            }
        }

        private static void CreateTask(string scheduleName, string programPath, string arguments = null, string author = null, string description = null)
        {
            using (var ts = new TaskService())
            {
                var td = ts.NewTask();
                // Runs the program with the highest privileges available to the account. Parallel
                // lets several runs go at once, and the two battery settings keep a run from being
                // blocked or stopped on battery power.
                td.Principal.RunLevel = TaskRunLevel.Highest;
                td.Actions.Add(new ExecAction(programPath, arguments));
                td.Settings.MultipleInstances = TaskInstancesPolicy.Parallel;
                td.Settings.DisallowStartIfOnBatteries = false;
                td.Settings.StopIfGoingOnBatteries = false;
                
                td.RegistrationInfo.Author = author;
                td.RegistrationInfo.Description = description;

                ts.RootFolder.RegisterTaskDefinition(scheduleName, td);
            }
        }
    }
}
