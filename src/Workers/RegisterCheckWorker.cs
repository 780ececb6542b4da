/*
 * Every minute, retries registering the checks waiting in the cached queue and puts back those not
 * yet registered.
 */
using Awesome.Iiko.Worker;
using System;
using System.Collections.Generic;
using AtolPlugin.App.Helpers;
using AtolPlugin.App.Models;

namespace AtolPlugin.App.Workers
{
    public class RegisterCheckWorker : BaseWorker
    {
        public RegisterCheckWorker(bool isRun = true) : base(nameof(RegisterCheckWorker), TimeSpan.FromMinutes(1),
            isRun, PluginContext.Logger)
        {
        }

        public override void Elapsed()
        {
            var list = new List<CheckData>();
            // The queue is drained fully and items to keep are re-queued after the loop, so an
            // item put back is not met again in the same pass.
            while (PluginContext.CheckDataQueue.Peek() != null)
            {
                var item = PluginContext.CheckDataQueue.Dequeue();
                // An item sent under an hour ago waits untouched: last sent at 10:30, it is
                // skipped at 11:00 and tried from 11:30 on.
                if (item.LastSendDateTime.AddHours(1) > DateTime.Now)
                {
                    list.Add(item);
                    continue;
                }
                // A successful registration leaves the item out of the queue for good.
                if (RegisterCheckHelper.Register(item.SellData, 1, item.IsRefund))
                {
                    continue;
                }
                // A failed try counts as the last one, so the item waits another hour.
                item.LastSendDateTime = DateTime.Now;
                list.Add(item);
            }
            list.ForEach(o => PluginContext.CheckDataQueue.Enqueue(o));
        }
    }
}
