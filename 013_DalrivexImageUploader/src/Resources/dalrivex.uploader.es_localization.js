/* Placeholder for the uploader client localization script (es). */
