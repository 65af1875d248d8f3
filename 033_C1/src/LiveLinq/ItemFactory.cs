/*
 * Factories that create new items of type T. Default is a CtorFactory calling new T() when T has a
 * parameterless constructor and stays null otherwise; ItemFactoryDecorator prefers the CreateNew
 * delegate of its Source and falls back to Default.
 */
using System;
using SmartAssembly.Attributes;

namespace C1.LiveLinq
{
    abstract class ItemFactory<T> : IItemFactory
    {
        public static readonly ItemFactory<T> Default;

        public abstract T Create();

        static ItemFactory()
        {
            // CtorFactory requires T : new(), so it is closed over T by reflection only after the
            // constructor check succeeds.
            if (ReflectionExtensions.GetParameterlessConstructor(typeof(T), true) != null)
                Default = Activator.CreateInstance(typeof(CtorFactory<>).MakeGenericType(typeof(T))) as ItemFactory<T>;
        }

        [DoNotPrune, DoNotObfuscate]
        public virtual bool CanCreate
        {
            get { return true; }
        }

        object IItemFactory.Create()
        {
            return Create();
        }
    }

    class CtorFactory<T> : ItemFactory<T> where T : new()
    {
        public override T Create()
        {
            return new T();
        }
    }

    sealed class ItemFactoryDecorator<T> : ItemFactory<T>
    {
        public IObservableSource<T> Source { get; set; }

        [DoNotObfuscate]
        public override T Create()
        {
            if (Source != null)
            {
                var createNew = Source.CreateNew;
                if (createNew != null)
                    return createNew();
            }
            // With no CreateNew available there is nothing but Default to fall back on, so callers
            // should consult CanCreate first.
            return Default.Create();
        }

        [DoNotPrune, DoNotObfuscate]
        public override bool CanCreate
        {
            // && binds tighter than ||, so this is true when the source supplies CreateNew or a
            // Default factory exists.
            get { return Source != null && Source.CreateNew != null || Default != null; }
        }
    }
}
