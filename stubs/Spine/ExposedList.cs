// Stand-in for the Spine runtime (Spine): a list whose backing array is open to its users.
namespace Spine {

	public class ExposedList<T> {
		public T[] Items = new T[4];
		public int Count;

		public void Clear () {
			System.Array.Clear(Items, 0, Count);
			Count = 0;
		}
	}
}
