<%@ WebService Class="Dalrivex.GraphicsMill.AjaxControls.VectorObjects.CanvasService" %>
