/*
 * Maps context types to client caches held by one instance. A cache is built on first request by
 * constructing the type, or by registering a caller-supplied context. All map access locks on the
 * closed generic type, so every instance with the same T is serialized. Registration returns a
 * disposable that undoes it.
 */
using System;
using System.Collections.Generic;
using C1.Data.Util;
using C1.LiveLinq.Utils;
using SmartAssembly.Attributes;
using C1.LiveLinq.Threading;

namespace C1.Data
{
    [DoNotObfuscate]
    internal abstract class GlobalContexts<T>
    {
        [DoNotObfuscate]
        protected abstract ClientCacheBase CreateClientCache(T ctxt);

        internal ClientCacheBase GetGlobalContext(Type ctxtType)
        {
            lock (typeof(GlobalContexts<T>))
            {
                ClientCacheBase cache;
                if (!_ctxts.TryGetValue(ctxtType, out cache))
                {
                    // Activator needs a parameterless constructor, and the cast throws if the
                    // created object is not a T.
                    var ctxt = (T)Activator.CreateInstance(ctxtType);
                    cache = CreateClientCache(ctxt);
                    _ctxts[ctxtType] = cache;
                }
                return cache;
            }
        }

        internal IDisposable RegisterGlobalContext(T ctxt, Type ctxtType)
        {
            lock (typeof(GlobalContexts<T>))
            {
                // Duplicates throw, including a type whose cache GetGlobalContext already created
                // lazily.
                if (_ctxts.ContainsKey(ctxtType))
                    throw new InvalidOperationException(EMData.ClientCache_ContextTypeAlreadyRegistered.InvariantFormat(ctxtType));

                var cache = CreateClientCache(ctxt);
                _ctxts.Add(ctxtType, cache);

                return Disposable.Create(() =>
                {
                    lock (typeof(GlobalContexts<T>))
                    {
                        ClientCacheBase existingContext;
                        // The identity check leaves any newer registration of the same type in
                        // place, so a late or repeated dispose removes nothing it did not add.
                        if (_ctxts.TryGetValue(ctxtType, out existingContext) && existingContext == cache)
                        {
                            _ctxts.Remove(ctxtType);
                        }
                    }
                });
            }
        }

        private Dictionary<Type, ClientCacheBase> _ctxts = new Dictionary<Type, ClientCacheBase>();
    }
}
