/*
 * Runs a series of motion commands as a singly linked chain of nodes, each bound to a named
 * task-motion component on one kernel channel. Enter checks that the channel is idle, subscribes
 * to the component's NextReady event and executes the node's command through MCCommands. When
 * NextReady reports a normal exit, the handler waits for the motion to finish leaving, then on the
 * UI dispatcher runs AfterAction and enters Next, or calls Leave on the last node. An abnormal
 * exit, a timeout or a busy channel stops the system.
 */
using System;
using System.Diagnostics;
using Bravevia.MotionControl.Core;
using System.Threading;
using ZFollowSystem;
using System.Windows;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using static ZFollowSystemUI.Commands.ZfsCommands;

namespace ZFollowSystemUI
{
    public class TaskChain
    {
        /// <summary>
        /// Next is not set here; nodes are linked afterwards by assigning Next. channelIndex
        /// defaults to 0 and indexes the current kernel's Channels.
        /// </summary>
        public TaskChain(string taskName, string commandName, object parameter, int channelIndex = 0, Action preAction = null, Action afterAction = null)
        {
            TaskName = taskName;
            CommandName = commandName;
            CommandParameter = parameter;
            ChannelIndex = channelIndex;
            PreAction = preAction;
            AfterAction = afterAction;
        }

        public string TaskName { get; private set; }
        public Action PreAction { get; private set; }
        public Action AfterAction { get; private set; }
        public string CommandName { get; private set; }
        public object CommandParameter { get; private set; }
        public int ChannelIndex { get; private set; }
        public TaskChain Next { get; set; }
        public AbstractTaskMotion CurrentTaskMotion { get; private set; }
        public bool IsEnterd { get; private set; }

        /// <summary>
        /// True while this node or any later node is entered, or while this node's current motion
        /// reports IsBusy; evaluated recursively along the whole Next chain.
        /// </summary>
        public bool IsInChain
        {
            get
            {
                bool result = false;
                if (Next != null) result = IsEnterd || Next.IsInChain;
                else result = IsEnterd;
                if (CurrentTaskMotion != null)
                    result = CurrentTaskMotion.IsBusy ? true : result;
                return result;
            }
        }

        public void Enter()
        {
            // Refuses to start while this node or any later node is still running, so calling
            // Enter twice on the head does not execute the command twice.
            if (IsEnterd || IsInChain)
                return;
            Console.WriteLine("进入运动：" + CommandName);
            var channel = MCRuntime.Instance.CurrentKernel.Channels[ChannelIndex];
            // A non-idle channel aborts through Break, which stops the system, instead of waiting
            // for the channel.
            if (channel.ChannelState != ChannelState.Idle)
            {
                Log.ShowEvent("o.s.w", LogLevel.Information, CommandName +
                    ZFollowSystemUI.Properties.Resources.Log_Warning_IsNotIdle);
                Break();
                return;
            }
            CurrentTaskMotion = channel.GetComponent(TaskName) as AbstractTaskMotion;
            if (CurrentTaskMotion == null)
                throw new Exception("AbstractTaskMotion == null");
            // Subscribe before executing the command; the handler removes itself on its first
            // call.
            CurrentTaskMotion.NextReady += CurrentMotionLeft;
            if (PreAction != null) PreAction();
            MCCommands.GetCommand(CommandName).Execute(CommandParameter);
            IsEnterd = true;
        }

        /// <summary>
        /// Runs on the thread that raises NextReady; the continuation into AfterAction and Next is
        /// posted to the WPF dispatcher, and any exception is shown in a message box instead of
        /// being thrown.
        /// </summary>
        private void CurrentMotionLeft(object sender, MotionNextReadyEventArgs e)
        {
            try
            {
                if (CurrentTaskMotion != null)
                    CurrentTaskMotion.NextReady -= CurrentMotionLeft;
                // A notification that arrives after Break or Leave already cleared the flag is
                // ignored.
                if (!IsEnterd)
                    return;
                IsEnterd = false;
                if (!e.Normal)
                {
                    IsEnterd = false;
                    Log.LogEvent("o.s.w", LogLevel.Information, "非正常离开， 本次运动链结束！");
                    Break();
                }
                else
                {
                    IMotion motion = sender as IMotion;
                    int tickNum = 0;
                    // Polls the sender's IsEntered every 100 ms; tickNum reaches 11 after about
                    // 1.1 s of sleeping, which counts as a timeout.
                    while (motion.IsEntered && tickNum <= 10)
                    {
                        Thread.Sleep(100);
                        tickNum++;
                    }
                    // On timeout the system is always stopped; only a node with a successor also
                    // logs and raises BreakChain through Break.
                    if (tickNum > 10)
                    {
                        if (Next != null)
                        {
                            Log.LogEvent("o.s.w", LogLevel.Information, "非正常离开， 本次运动链结束！");
                            Break();
                        }
                        SystemStopCmd.Execute(null);
                        IsEnterd = false;
                        return;
                    }
                    else
                    {
                        // BeginInvoke returns at once, so this handler finishes before the next
                        // node is entered on the UI thread.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (AfterAction != null) AfterAction();
                            if (Next != null)
                            {
                                Console.WriteLine("链接点离开运动：" + CommandName);
                                IsEnterd = false;
                                Next.Enter();
                            }
                            else
                            {
                                IsEnterd = false;
                                Leave();
                                Console.WriteLine("链接结尾离开运动：" + CommandName);
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                MCMessageBox.Show("CurrentMotionLeft:" + ex.Message);
            }
        }

        public void Configure()
        {
        }

        /// <summary>
        /// Clears the entered flag down the chain; if this node's channel is busy it stops the
        /// system and returns without resetting later nodes.
        /// </summary>
        public void Reset()
        {
            var channel = MCRuntime.Instance.CurrentKernel.Channels[ChannelIndex];
            if (channel.ChannelState != ChannelState.Idle)
            {
                Log.ShowEvent("o.s.w", LogLevel.Information, CommandName +
                    ZFollowSystemUI.Properties.Resources.Log_Warning_IsNotIdle);
                SystemStopCmd.Execute(null);
                return;
            }
            IsEnterd = false;
            if (Next != null)
                Next.Reset();
        }

        #region 断开， 离开

        /// <summary>
        /// Static, so every TaskChain instance raises the same event; sender is the breaking node
        /// and the event args are null.
        /// </summary>
        public static EventHandler BreakChain;

        /// <summary>
        /// Stops the system and detaches this node only; later nodes keep their flags and
        /// subscriptions.
        /// </summary>
        public void Break()
        {
            Log.LogEvent("o.s.w", LogLevel.Information, CommandName + "此处运动链被断开！ ");
            SystemStopCmd.Execute(null);
            if (CurrentTaskMotion != null)
                CurrentTaskMotion.NextReady -= CurrentMotionLeft;
            IsEnterd = false;
            if (BreakChain != null)
                BreakChain(this, null);
        }

        /// <summary>
        /// Runs LeaveAction asynchronously through delegate BeginInvoke, so the caller does not
        /// wait; each later node then starts its own asynchronous leave.
        /// </summary>
        public void Leave()
        {
            LeaveAction.BeginInvoke(null, null);
        }

        /// <summary>
        /// Builds a new delegate on each read; it detaches the handler, asks the motion to leave
        /// and writes to the console when Leave(true) returns false.
        /// </summary>
        private Action LeaveAction
        {
            get
            {
                return new Action(() =>
                    {
                        if (CurrentTaskMotion != null)
                        {
                            CurrentTaskMotion.NextReady -= CurrentMotionLeft;
                            if (!CurrentTaskMotion.Leave(true))
                                Console.WriteLine(TaskName + "离开异常");
                        }
                        IsEnterd = false;
                        if (Next != null)
                            Next.Leave();
                    });
            }
        }

        #endregion
    }
}
