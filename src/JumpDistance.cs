/// <summary>
/// Holds three integer jump counts, horizontal, vertical and total, with a readable string form.
/// </summary>
public struct JumpDistance {
	public int horizontal;
	public int vertical;
	public int total;

	public JumpDistance( int h, int v, int t ) {
		horizontal = h; vertical = v; total = t;
	}

	public override string ToString() {
		return "JumpDistance(h: " + horizontal + " v: " + vertical + " total: " + total + ")";
	}
}
