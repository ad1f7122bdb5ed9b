/*
 * Runs registered startup steps in the order they were added and skips null entries.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Init
{
    public class Initializer
    {
        private Queue<BaseInitializer> _initializers;

        public Initializer()
        {
            _initializers = new Queue<BaseInitializer>();
        }

        /// <summary>
        /// The first failing step stops the rest; its message is kept, but the inner exception
        /// passed on is the failure's own InnerException, not the failure itself.
        /// </summary>
        public void Initialize()
        {
            foreach (var init in _initializers)
            {
                if (init != null)
                {
                    try
                    {
                        init.Initialize();
                    }
                    catch (Exception e)
                    {
                        throw new BaseException(e.Message, e.InnerException, "Application initialization failed.");
                    }
                }
            }
        }

        public void Add(BaseInitializer initializer)
        {
            _initializers.Enqueue(initializer);
        }
    }
}
