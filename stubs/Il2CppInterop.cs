// Stand-in for Il2CppInterop's array wrapper and the Il2Cpp runtime's generic List, as the mod
// uses them: plain managed collections.
using System.Collections;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppReferenceArray<T> : IEnumerable<T>
    {
        private readonly T[] items;

        public Il2CppReferenceArray(long size)
        {
            items = new T[size];
        }

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public int Length => items.Length;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
