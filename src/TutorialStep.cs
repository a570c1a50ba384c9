using System.Collections.Generic;

public class TutorialStep {
	public IList<DialogObject> dialogSet;
	public IList<ToolTipObject> toolTipSet;

	public TutorialStep(IList<DialogObject> dialogSet, IList<ToolTipObject> toolTipSet){
		this.dialogSet = dialogSet;
		this.toolTipSet = toolTipSet;
	}
}
