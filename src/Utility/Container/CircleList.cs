/*
 * Fixed-capacity queue backed by an array. Items keep insertion order from index 0; a full queue
 * either drops its oldest item or doubles its array, and removal shifts later items left. mHead is
 * only ever set to 0, so the oldest item sits in array slot 0.
 */
namespace Utility.Container
{
    /// <summary>
    /// 环形队列: 容量固定, 满了再入队时挤掉最早的一个; IsAutoAdaptive 时满了就扩容
    /// 下标 0 是最早入队的
    /// </summary>
    public class CircleList<T>
    {
        private T[] mItems;
        /// <summary>
        /// Offset of the oldest item; indices wrap modulo the array length.
        /// </summary>
        private int mHead = 0;
        private int mCount = 0;

        public bool IsAutoAdaptive = false;

        public CircleList(int capacity)
        {
            // A zero or negative capacity becomes 1, so the modulo below never divides by zero.
            mItems = new T[capacity > 0 ? capacity : 1];
        }

        public int Count
        {
            get { return mCount; }
        }

        public int Capacity
        {
            get { return mItems.Length; }
        }

        public T this[int index]
        {
            // There is no check against Count: indices at or past Count read cleared slots or wrap
            // around the array.
            get { return mItems[(mHead + index) % mItems.Length]; }
            set { mItems[(mHead + index) % mItems.Length] = value; }
        }

        public void Enqueue(T item)
        {
            if (mCount >= mItems.Length)
            {
                if (IsAutoAdaptive)
                {
                    // Doubling copies items in queue order, so a full capacity of 4 becomes 8 with
                    // the oldest item in slot 0, and the head resets.
                    T[] items = new T[mItems.Length * 2];
                    for (int i = 0; i < mCount; ++i)
                    {
                        items[i] = this[i];
                    }
                    mItems = items;
                    mHead = 0;
                }
                else
                {
                    // Without growth, the oldest item is dropped to make room: a capacity-3 queue
                    // holding a, b, c with d added leaves b, c, d.
                    T dropped;
                    Dequeue(out dropped);
                }
            }
            mItems[(mHead + mCount) % mItems.Length] = item;
            ++mCount;
        }

        public bool Dequeue(out T item)
        {
            return DequeueAt(0, out item);
        }

        /// <summary>
        /// 取出第 index 个, 后面的依次前移
        /// </summary>
        public bool DequeueAt(int index, out T item)
        {
            if (index < 0 || index >= mCount)
            {
                item = default(T);
                return false;
            }
            item = this[index];
            for (int i = index; i < mCount - 1; ++i)
            {
                this[i] = this[i + 1];
            }
            // The vacated last slot is cleared so the array keeps no stale reference to the
            // removed item.
            this[mCount - 1] = default(T);
            --mCount;
            // An empty queue starts again at slot 0.
            if (mCount == 0)
                mHead = 0;
            return true;
        }
    }
}
