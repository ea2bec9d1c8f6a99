/*
 * Samples Windows performance counters for one named process on the local machine: processor time
 * plus .NET garbage collection counts and heap sizes for each generation. Update refreshes the
 * stored samples every 60 calls. Every call writes four lines through a writer from
 * Player.CreateWriter at (32, 16), so the text shows the latest stored samples between refreshes.
 * The singleton opens all seven counters when the class is first used, and Dispose releases them.
 */
using System;
using System.Diagnostics;

namespace App
{
    internal class PerformanceMonitor : IGameObject, IDisposable
    {
        public static PerformanceMonitor Instance
        {
            get { return instance; }
        }

        public ActorNode Components9
        {
            get { return components; }
        }

        ActorNode IGameObject.Components
        {
            get { return components; }
        }

        public PerformanceMonitor()
            : base()
        {
            components = new ActorNode(this);
            // The "." machine name means the local computer. Each counter is bound to the process
            // instance name given here.
            processorCounter = new PerformanceCounter("Process", "% Processor Time", "VipSRPG", ".");
            gen0CollectionCounter = new PerformanceCounter(".NET CLR Memory", "# Gen 0 Collections", "VipSRPG", ".");
            gen1CollectionCounter = new PerformanceCounter(".NET CLR Memory", "# Gen 1 Collections", "VipSRPG", ".");
            gen2CollectionCounter = new PerformanceCounter(".NET CLR Memory", "# Gen 2 Collections", "VipSRPG", ".");
            gen0HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 0 heap size", "VipSRPG", ".");
            gen1HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 1 heap size", "VipSRPG", ".");
            gen2HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 2 heap size", "VipSRPG", ".");
        }

        ~PerformanceMonitor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed children are released only on the explicit Dispose path: the seven counters,
        /// then the component node.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
            if (flag == true)
            {
                processorCounter.Dispose();
                gen0CollectionCounter.Dispose();
                gen1CollectionCounter.Dispose();
                gen2CollectionCounter.Dispose();
                gen0HeapCounter.Dispose();
                gen1HeapCounter.Dispose();
                gen2HeapCounter.Dispose();
                Components9.Dispose();
            }
        }

        public virtual void Update()
        {
            --refreshCounter;
            
            // The counter starts at 0, so the first call samples at once. After that it is reset
            // to 60, so the 60th call after each sample triggers the next one.
            if (refreshCounter <= 0)
            {

                refreshCounter = 60;

                // A rate counter such as "% Processor Time" returns 0 on its first NextValue, and
                // for a process it can exceed 100 on multi-core machines.
                processorTime = processorCounter.NextValue();
                gen0HeapSize = gen0HeapCounter.NextValue();
                gen1HeapSize = gen1HeapCounter.NextValue();
                gen2HeapSize = gen2HeapCounter.NextValue();
                gen0Collections = gen0CollectionCounter.NextValue();
                gen1Collections = gen1CollectionCounter.NextValue();
                gen2Collections = gen2CollectionCounter.NextValue();
            }

            TextWriter writer = Player.CreateWriter(new Microsoft.Xna.Framework.Vector2(32, 16), Microsoft.Xna.Framework.Graphics.Color.White, Slots.OverlaySlot);
            writer.WriteLine("ProcessorTime {0}", processorTime);
            writer.WriteLine("Gen0 Mem {0}:{1}", gen0Collections, gen0HeapSize);
            writer.WriteLine("Gen1 Mem {0}:{1}", gen1Collections, gen1HeapSize);
            writer.WriteLine("Gen2 Mem {0}:{1}", gen2Collections, gen2HeapSize);
        }

        private static PerformanceMonitor instance = new PerformanceMonitor();
        private ActorNode components;
        private PerformanceCounter processorCounter;
        private float processorTime;
        private PerformanceCounter gen0CollectionCounter;
        private float gen0Collections;
        private PerformanceCounter gen0HeapCounter;
        private float gen0HeapSize;
        private PerformanceCounter gen1CollectionCounter;
        private float gen1Collections;
        private PerformanceCounter gen1HeapCounter;
        private float gen1HeapSize;
        private PerformanceCounter gen2CollectionCounter;
        private float gen2Collections;
        private PerformanceCounter gen2HeapCounter;
        private float gen2HeapSize;
        private int refreshCounter = 0;
    }
}
