/// <summary>
/// Something GameController ticks every fixed step (GameController.updatables).
/// </summary>
public interface IUpdatable {

	void Update(float deltaTime);

}
