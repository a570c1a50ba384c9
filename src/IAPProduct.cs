/*
 * A SPARQ pack sold in the store: its title, the SPARQs it gives and its price in dollars.
 */
public class IAPProduct {

	public string title;
	public int sparqAmount;
	public float cost;

	public IAPProduct(string title, int sparqAmount, float cost) {
		this.title = title;
		this.sparqAmount = sparqAmount;
		this.cost = cost;
	}
}
