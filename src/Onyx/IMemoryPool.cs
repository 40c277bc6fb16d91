/*
 * Memory pool contract: AllocateObject hands out an object and FreeObject takes one back.
 */
namespace Onyx {
    internal interface IMemoryPool {
        object AllocateObject();
        void FreeObject(object obj);
    }
}
