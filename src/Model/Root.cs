/*
 * Generic wrapper that exposes one reference-type value through the Elhaz property.
 */
namespace Model
{
    public class Root<T> where T : class
    {
        public T Elhaz { get; set; }
    }
}
