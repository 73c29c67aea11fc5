namespace Logic
{
    /// <summary>
    /// 窗口事件工厂在 Logic 名下的写法 (Logic.WindowEventFactory), 就是全局的 WindowEventFactory
    /// </summary>
    public class WindowEventFactory : global::WindowEventFactory
    {
        /// <summary>
        /// Adds nothing and passes the window and function to the base unchanged.
        /// </summary>
        public WindowEventFactory(tWindow window, string function)
            : base(window, function)
        {
        }
    }
}
