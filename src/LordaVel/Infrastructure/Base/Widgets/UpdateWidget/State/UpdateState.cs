namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State
{
    /// <summary>
    /// Состояние обновления согласно документации widget_states.md
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// Состояние по умолчанию - нет обновлений
        /// </summary>
        DefaultState,
        
        /// <summary>
        /// Состояние прогресса - загрузка/установка
        /// </summary>
        ProgressState,
        
        /// <summary>
        /// Состояние завершения - установка завершена
        /// </summary>
        CompletedState,
        
        /// <summary>
        /// Состояние ошибки - проблемы с обновлением
        /// </summary>
        ErrorState
    }
}
