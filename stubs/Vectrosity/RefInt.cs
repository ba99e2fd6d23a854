// Stand-in for Vectrosity's RefInt (outside line-drawing code the engine project compiled in): an int shared by
// reference, so a line's place in VectorManager's list can change under the component that holds it.
public class RefInt {
	public int i;

	public RefInt (int value) {
		i = value;
	}
}
