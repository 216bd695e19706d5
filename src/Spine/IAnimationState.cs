/*
 * Two Spine contracts: one loads and unloads atlas page textures, the other applies a timeline to
 * a skeleton between two times.
 */
namespace Spine {

	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}

	public interface Timeline {		
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}

}
