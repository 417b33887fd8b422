namespace AppUi.Views;

/// <summary>
/// Filter-type list of the crossover page: the list popup of PopMem, with the DownBtn that
/// opened it set as TriView.
/// </summary>
public class PopList : PopMem
{
}
